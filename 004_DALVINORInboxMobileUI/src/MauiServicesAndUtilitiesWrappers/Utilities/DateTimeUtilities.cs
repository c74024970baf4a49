/*
 * Formats how long ago a moment was, relative to the current UTC time. It uses the largest
 * non-zero unit from years down to seconds, or "just now".
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities
{
    public class DateTimeUtilities
    {
        public static string GetTimeWhenOpened(DateTimeOffset whenOpenedTime)
        {
            TimeSpan timeDifference = DateTimeOffset.UtcNow - whenOpenedTime;

            // Years divide total days by the mean Gregorian year, while months assume 30 days. For
            // example, 400 days gives "1y ago", 45 days gives "1mon ago" and 29 days gives "29d
            // ago".
            double yearsDifference = timeDifference.TotalDays / 365.2425;
            int monthsDifference = timeDifference.Days / 30;
            int daysDifference = timeDifference.Days;
            // Hours, minutes and seconds are components of the span, not totals, so 2 h 5 min
            // gives "2h ago".
            int hoursDifference = timeDifference.Hours;
            int minutesDifference = timeDifference.Minutes;
            int secondsDifference = timeDifference.Seconds;

            // A whenOpenedTime in the future makes every value zero or negative, so it falls
            // through to "just now".
            return ((int)yearsDifference) switch
            {
                > 0 => $"{(int)yearsDifference}y ago",
                _ => monthsDifference switch
                {
                    > 0 => $"{(int)monthsDifference}mon ago",
                    _ => daysDifference switch
                    {
                        > 0 => $"{daysDifference}d ago",
                        _ => hoursDifference switch
                        {
                            > 0 => $"{hoursDifference}h ago",
                            _ => minutesDifference switch
                            {
                                > 0 => $"{minutesDifference}min ago",
                                _ => secondsDifference switch
                                {
                                    > 0 => $"{secondsDifference}sec ago",
                                    _ => "just now"
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
