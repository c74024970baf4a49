// Stand-in for CommunityToolkit.Maui (not served): the value converters the project's XAML
// declares as resources.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

/// <summary>
/// Turns true into false and false into true, both ways.
/// </summary>
public class InvertedBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is bool b ? !b : Binding.DoNothing;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is bool b ? !b : Binding.DoNothing;
}

/// <summary>
/// True for a string that is neither null nor empty. One way: a bool gives no string back.
/// </summary>
public class IsStringNotNullOrEmptyConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string text && !string.IsNullOrEmpty(text);

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        Binding.DoNothing;
}
