/*
 * Reduces a path string to its file name without the last extension, in both directions, so
 * "docs/report.final.pdf" becomes "report.final". A non-string value makes the cast throw.
 */
using System.Globalization;

namespace DALVINOR.Inbox.Mobile.UI.Converters
{
    public class StringToTrimedStringConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Path.GetFileNameWithoutExtension((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Path.GetFileNameWithoutExtension((string)value);
        }
    }
}
