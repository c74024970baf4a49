// Stand-in for SQLiteNetExtensions' async WithChildren operations (SQLiteNetExtensions.Async package).
using System.Reflection;
using System.Text.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensionsAsync.Extensions;

/// <summary>
/// Reads and inserts rows of a sqlite-net table together with their text-blob relations.
/// </summary>
public static class WithChildrenExtensions
{
    /// <summary>
    /// Every row of T, each TextBlob property filled from its JSON text.
    /// </summary>
    public static async Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection) where T : new()
    {
        var elements = await connection.Table<T>().ToListAsync();
        foreach (var element in elements)
        {
            foreach (var (property, textProperty) in TextBlobs(typeof(T)))
            {
                var text = (string)textProperty.GetValue(element);
                property.SetValue(element, text == null ? null : JsonSerializer.Deserialize(text, property.PropertyType));
            }
        }
        return elements;
    }

    /// <summary>
    /// Inserts the elements in one transaction, each TextBlob property first written to its JSON
    /// text (null stays null).
    /// </summary>
    public static Task InsertAllWithChildrenAsync<T>(this SQLiteAsyncConnection connection, IEnumerable<T> elements)
    {
        var list = elements.ToList();
        foreach (var element in list)
        {
            foreach (var (property, textProperty) in TextBlobs(typeof(T)))
            {
                var value = property.GetValue(element);
                textProperty.SetValue(element, value == null ? null : JsonSerializer.Serialize(value, property.PropertyType));
            }
        }
        return connection.InsertAllAsync(list);
    }

    private static IEnumerable<(PropertyInfo Property, PropertyInfo TextProperty)> TextBlobs(Type type)
        => type.GetProperties()
            .Select(p => (Property: p, Attribute: p.GetCustomAttribute<TextBlobAttribute>()))
            .Where(p => p.Attribute != null)
            .Select(p => (p.Property, type.GetProperty(p.Attribute.TextProperty)));
}
