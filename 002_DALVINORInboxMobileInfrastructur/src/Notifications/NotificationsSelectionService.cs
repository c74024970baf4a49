/*
 * Keeps the set of selected notifications in memory as a list of ids, plus a running count of the
 * unread ones among them. Bulk selection mode simply means at least one id is selected.
 * SetSelectionStatus toggles a single notification, while SelectAll and UnSelectAll replace or
 * clear the whole selection. The unread counter stays correct only if a notification has the same
 * IsRead value when it is selected and when it is unselected.
 */
using System.Collections.Generic;
using System.Linq;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications
{
    public class NotificationSelection
    {
        public DataSyncNotificationDto Notification { get; set; }
        public bool IsSelected { get; set; }
    }
    public class NotificationsSelectionService : INotificationsSelectionService
    {
        private List<string> _notifications = new List<string>();
        private int _countOfSelectedUnreadNotifications;

        public bool IsBulkSelectionMode()
        {
            return _notifications.Count > 0;
        }

        public bool IsSelectedUnreadNotifications()
        {
            return _countOfSelectedUnreadNotifications > 0;
        }

        public bool GetSelectionStatusById(string notificationId)
        {
            // Ordinal string equality on ids; a null id argument is never found because the match
            // itself would be null.
            return _notifications.FirstOrDefault(n => n == notificationId) != null;
        }

        public void SetSelectionStatus(DataSyncNotificationDto notification)
        {
            // Toggle: an id that is absent is added, and an id that is present is removed,
            // including any duplicate copies.
            if (_notifications.FindIndex(n => n == notification.Id) == -1)
            {
                _notifications.Add(notification.Id);

                if (!notification.IsRead)
                {
                    _countOfSelectedUnreadNotifications += 1;
                }
            }
            else
            {
                _notifications.RemoveAll(n => n == notification.Id);

                if (!notification.IsRead)
                {
                    _countOfSelectedUnreadNotifications -= 1;
                }
            }
        }

        /// <summary>
        /// Replaces the previous selection instead of merging with it, and recounts unread items
        /// from this list alone.
        /// </summary>
        public void SelectAll(List<DataSyncNotificationDto> notifications)
        {
            _notifications = notifications.Select(n => n.Id).ToList();
            _countOfSelectedUnreadNotifications = notifications.Count(n => !n.IsRead);
        }

        public void UnSelectAll()
        {
            _notifications.Clear();
            _countOfSelectedUnreadNotifications = 0;
        }

        public List<string> GetNotificationsBasedOnSelectionStatus()
        {
            // Returns a copy, so callers cannot change the internal selection through it.
            return _notifications.ToList();
        }

        public long GetSelectedNotificationCount()
        {
            return _notifications.Count;
        }

        public bool IsAllNotificationsSelected(long countOfNotifications)
        {
            // True only when the selected count equals the total the caller passes; for example, 3
            // selected with a total of 3 gives true.
            return _notifications.Count() == countOfNotifications;
        }
    }
}
