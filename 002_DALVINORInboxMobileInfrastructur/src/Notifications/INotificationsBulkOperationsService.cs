/*
 * Applies one bulk update to notifications, described by a NotificationsBulkOperationParams
 * object.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications;

public interface INotificationsBulkOperationsService
{
    Task BulkUpdateAsync(NotificationsBulkOperationParams parameters);
}
