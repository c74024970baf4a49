/*
 * Converts a boolean into a color for bindings. Only a boxed true gives #D9E0E3, while false, null
 * or any non-bool gives #FFFFFF.
 */
using System.Globalization;

namespace DALVINOR.Inbox.Mobile.UI.Converters
{
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is bool && (bool)value) ? Color.FromArgb("#D9E0E3") : Color.FromArgb("#FFFFFF");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
