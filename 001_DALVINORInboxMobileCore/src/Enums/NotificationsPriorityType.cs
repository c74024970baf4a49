/*
 * Lists notification priorities: Low as 0, the default, and High as 1.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum NotificationsPriorityType
    {
        Low,
        High
    }
}
