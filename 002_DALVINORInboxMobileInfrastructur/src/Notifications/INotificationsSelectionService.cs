/*
 * Tracks which notifications are selected: toggle one by its DTO, select or clear all, look one up
 * by id, read the selection back with its count, and check for bulk mode or unread items.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications;

public interface INotificationsSelectionService
{
    bool IsSelectedUnreadNotifications();

    bool IsBulkSelectionMode();

    bool GetSelectionStatusById(string notificationId);

    void SetSelectionStatus(DataSyncNotificationDto notification);

    void SelectAll(List<DataSyncNotificationDto> notifications);

    void UnSelectAll();

    List<string> GetNotificationsBasedOnSelectionStatus();

    long GetSelectedNotificationCount();

    bool IsAllNotificationsSelected(long countOfNotifications);

}
