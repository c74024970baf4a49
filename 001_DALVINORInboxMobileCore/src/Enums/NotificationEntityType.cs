/*
 * Lists whether an entity is a notification category or subcategory, or None.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum NotificationEntityType
    {
        None,
        NotificationCategory,
        NotificationSubcategory
    }
}
