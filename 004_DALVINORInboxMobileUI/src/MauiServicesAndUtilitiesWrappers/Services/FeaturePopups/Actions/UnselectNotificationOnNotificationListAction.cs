/*
 * A feature-popup action that clears every notification selection. It first uses
 * CheckIfNotificationListIsEmptyAction, which returns true when the list has an item, and returns
 * false if the list is empty. Otherwise it returns true even when nothing was selected, and any
 * exception gives false.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class UnselectNotificationOnNotificationListAction : IFeaturePopupAction
    {
        private readonly INotificationsSelectionService _notificationsSelectionService;
        private readonly CheckIfNotificationListIsEmptyAction _checkIfNotificationListIsEmptyAction;

        public UnselectNotificationOnNotificationListAction(INotificationsSelectionService notificationsSelectionService, CheckIfNotificationListIsEmptyAction checkIfNotificationListIsEmptyAction)
        {
            _notificationsSelectionService = notificationsSelectionService;
            _checkIfNotificationListIsEmptyAction = checkIfNotificationListIsEmptyAction;
        }

        public async Task<bool> CanExecute()
        {
            try
            {
                // A true result here means the list has at least one notification.
                var isNotificationListNotEmpty = await _checkIfNotificationListIsEmptyAction.CanExecute();
                if (!isNotificationListNotEmpty)
                {
                    return false;
                }

                // Only when something is selected are the selections cleared and the page asked to
                // re-render, which avoids an extra message.
                if (_notificationsSelectionService.GetSelectedNotificationCount() > 0)
                {
                    _notificationsSelectionService.UnSelectAll();
                    WeakReferenceMessenger.Default.Send(new NotificationPageStateHasChangedMessage());
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
