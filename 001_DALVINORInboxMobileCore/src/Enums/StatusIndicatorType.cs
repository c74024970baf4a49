/*
 * Lists app status indicator kinds; Default is 0, the value an unset field holds.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum StatusIndicatorType
    {
        Default,
        NormalOperations,
        Online,
        Offline,
        ServiceDown,
        NotificationDelay,
        Announsment,
        OtherAlerts,
        OtherWarnings
    }
}
