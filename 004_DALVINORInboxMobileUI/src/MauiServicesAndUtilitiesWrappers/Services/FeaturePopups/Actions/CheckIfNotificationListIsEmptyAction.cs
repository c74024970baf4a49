/*
 * A feature-popup precondition that is true only when the notification list has a first element
 * that is not null. It is false when the list is empty or its first item is null, and also when
 * reading the list throws, for example because the list is null.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class CheckIfNotificationListIsEmptyAction : IFeaturePopupAction
    {
        private readonly NotificationListViewModel _notificationListViewModel;

        public CheckIfNotificationListIsEmptyAction(NotificationListViewModel notificationListViewModel)
        {
            _notificationListViewModel = notificationListViewModel;
        }

        public Task<bool> CanExecute()
        {
            try
            {
                return Task.FromResult(_notificationListViewModel.NotificationsList.FirstOrDefault() != null);
            }
            catch
            {
                return Task.FromResult(false);
            }
        }
    }
}
