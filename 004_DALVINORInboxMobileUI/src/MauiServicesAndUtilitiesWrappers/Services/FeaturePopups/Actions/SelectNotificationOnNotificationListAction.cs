/*
 * A feature-popup action that selects the first notification in the list and tells the
 * notification page to re-render. It returns true when it did so, and false when the list is
 * empty, its first item is null, or any step throws.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class SelectNotificationOnNotificationListAction : IFeaturePopupAction
    {
        private readonly NotificationListViewModel _notificationListViewModel;
        private readonly INotificationsSelectionService _notificationsSelectionService;

        public SelectNotificationOnNotificationListAction(
            NotificationListViewModel notificationListViewModel,
            INotificationsSelectionService notificationsSelectionService
        )
        {
            _notificationListViewModel = notificationListViewModel;
            _notificationsSelectionService = notificationsSelectionService;
        }

        public Task<bool> CanExecute()
        {
            try
            {
                var firstNotification = _notificationListViewModel.NotificationsList.FirstOrDefault();
                if (firstNotification == null)
                {
                    return Task.FromResult(false);
                }

                // Selection is set before the message is sent, so receivers re-render with the new
                // selection already in place.
                _notificationsSelectionService.SetSelectionStatus(firstNotification);
                WeakReferenceMessenger.Default.Send(new NotificationPageStateHasChangedMessage());

                return Task.FromResult(true);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }
    }
}
