/*
 * Parses text as an int and returns 0 for null, non-numeric or out-of-range input, so a real 0 and
 * a failed parse look the same.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities
{
    public static class ParseStringToNumberUtilities
    {
        public static int GetIntFromString(string number)
        {
            var isParsable = int.TryParse(number, out int parsedInt);

            return isParsable ? parsedInt : 0;
        }
    }
}
