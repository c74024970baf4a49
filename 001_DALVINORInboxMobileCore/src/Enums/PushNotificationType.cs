/*
 * Lists push notification settings with display text: none, all, or only high-priority
 * notifications.
 */
using System.ComponentModel;


namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum PushNotificationType
    {
        [Description("None")]
        None,

        [Description("All notifications")]
        All,

        [Description("Only high priority notifications")]
        HighPriority
    }
}
