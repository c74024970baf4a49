/*
 * Picks one of three numeric sizes from a binding parameter, according to an ApplicationFontSizes
 * value. The reverse direction is not supported and throws.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using System.Globalization;

namespace DALVINOR.Inbox.Mobile.UI.Converters
{
    internal class FontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null, not an error, when the value is not the enum or no string parameter is
            // given.
            if (!(value is ApplicationFontSizes fontSize) || parameter is not string paramString) return null;

            // The parameter must be exactly three slash-separated numbers in small/medium/large
            // order, so "12/14/18" with Medium yields 14.0. Parsing uses the current culture, not
            // the culture argument.
            var sizes = paramString.Split('/');
            if (sizes.Length != 3)
                throw new Exception($"'{paramString}' is wrong value");

            if (!double.TryParse(sizes[0], out var small))
                throw new Exception($"'{sizes[0]}' cannot be parsed to double");

            if (!double.TryParse(sizes[1], out var medium))
                throw new Exception($"'{sizes[1]}' cannot be parsed to double");

            if (!double.TryParse(sizes[2], out var large))
                throw new Exception($"'{sizes[2]}' cannot be parsed to double");

            return fontSize switch
            {
                ApplicationFontSizes.Small => small,
                ApplicationFontSizes.Medium => medium,
                ApplicationFontSizes.Large => large,
                _ => throw new NotImplementedException($"{fontSize} is unknown value"),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
