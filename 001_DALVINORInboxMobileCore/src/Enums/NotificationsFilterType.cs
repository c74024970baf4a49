/*
 * Lists the notification list filters, each with display text in a Description attribute that
 * matches its member name.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum NotificationsFilterType
    {
        [Description("Important")]
        Important,
        [Description("Unread")]
        Unread,
        [Description("Flagged")]
        Flagged,
        [Description("Category")]
        Category,
        [Description("Date")]
        Date
    }
}
