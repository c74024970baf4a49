// Stand-in for SQLiteNetExtensions' TextBlob attribute (SQLiteNetExtensions package).
using SQLite;

namespace SQLiteNetExtensions.Attributes;

/// <summary>
/// Keeps the property out of the table (it derives from sqlite-net's Ignore) and stores it as JSON
/// text in the string property named here; the WithChildren calls write and read that text.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class TextBlobAttribute : IgnoreAttribute
{
    public TextBlobAttribute(string textProperty)
    {
        TextProperty = textProperty;
    }

    public string TextProperty { get; }
}
