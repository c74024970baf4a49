/*
 * Formats timestamps in local time for short and long displays.
 */
namespace DALVINOR.Inbox.Mobile.Core.Utilities
{
    public class DateFormatUtilities
    {
        public static string FormatDateShort(DateTime date)
        {
            var localTime = date.ToLocalTime(); ;
            // A date on an earlier day of this year, or in an earlier year, shows day and month.
            // Any other date shows a 12-hour time with AM or PM.
            if (localTime.DayOfYear < DateTime.Now.DayOfYear || localTime.Year < DateTime.Now.Year)
            {
                return localTime.ToString("dd MMM");
            }
            return localTime.ToString("hh:mm tt");
        }

        public static string FormatDateLong(DateTime date)
        {
            // The newline puts the time above the date.
            return date.ToLocalTime().ToString("hh:mm tt\ndd MMM yyyy");
        }
    }
}
