/*
 * Negates a bound boolean and turns null into false; a non-bool value makes the cast throw.
 * ConvertBack casts the value to bool and returns it without negating.
 */
using System.Globalization;

namespace DALVINOR.Inbox.Mobile.UI.Converters
{
    public class InverseValueBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            return !(bool)value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value;
        }
    }
}
