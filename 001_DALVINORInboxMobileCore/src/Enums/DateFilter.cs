/*
 * Lists the date ranges for filtering notifications, each carrying its display text in a
 * Description attribute; AnyTime is 0.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum DateFilter
    {
        [Description("Any time")]
        AnyTime,
        [Description("Today")]
        Today,
        [Description("This week")]
        ThisWeek,
        [Description("This month")]
        ThisMonth,
        [Description("Last 6 months")]
        Last6Months
    }
}
