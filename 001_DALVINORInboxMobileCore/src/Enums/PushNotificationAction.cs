/*
 * Lists the actions a push notification can trigger, numbered 0 to 3.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum PushNotificationAction
    {
        RefreshNotificationsList,
        OpenNotificationDetails,
        RefreshConfiguration,
        RefreshSubscriptions
    }
}
