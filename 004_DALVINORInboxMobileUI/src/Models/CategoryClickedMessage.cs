/*
 * Wraps one NotificationCategory as a read-only payload fixed at construction.
 */
namespace DALVINOR.Inbox.Mobile.UI.Models;

public class CategoryClickedMessage(NotificationCategory category)
{
    public NotificationCategory Category { get; } = category;
}
