/*
 * A feature-popup precondition that waits for the inbox to report it has initialised on a
 * /notification-list route. It then checks that the list has at least one notification and, if so,
 * closes the important-notifications dialogue and returns true. Calls that overlap share one
 * pending wait through _pendingInitialization instead of registering again.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups.Actions
{
    public class WaitUntilNotificationsAreLoadedAction : IFeaturePopupAction
    {
        private readonly CheckIfNotificationListIsEmptyAction _checkIfNotificationListIsEmptyAction;
        private readonly NotificationListViewModel _notificationListViewModel;
        /// <summary>
        /// Holds the wait started by the call that registered, so overlapping calls await the same
        /// completion. It stays set after completion; because the handler unregisters itself, the
        /// next call registers again and replaces it.
        /// </summary>
        private TaskCompletionSource<bool> _pendingInitialization;

        public WaitUntilNotificationsAreLoadedAction(CheckIfNotificationListIsEmptyAction checkIfNotificationListIsEmptyAction, NotificationListViewModel notificationListViewModel)
        {
            _checkIfNotificationListIsEmptyAction = checkIfNotificationListIsEmptyAction;
            _notificationListViewModel = notificationListViewModel;
        }

        public async Task<bool> CanExecute()
        {
            try
            {
                var tcs = new TaskCompletionSource<bool>();

                // Registering twice for the same recipient throws, so a later call reuses the
                // pending task instead.
                if (!WeakReferenceMessenger.Default.IsRegistered<InboxInitializedMessage>(this))
                {
                    _pendingInitialization = tcs;
                    WeakReferenceMessenger.Default.Register<InboxInitializedMessage>(this, (_, m) =>
                    {
                        // Messages from other routes are ignored and the registration stays in
                        // place.
                        if (m.CurrentRoute.Contains("/notification-list"))
                        {
                            WeakReferenceMessenger.Default.Unregister<InboxInitializedMessage>(this);
                            tcs.TrySetResult(true);
                        }
                    });
                }
                else if (_pendingInitialization != null)
                {
                    tcs = _pendingInitialization;
                }

                // Has no timeout; it waits until a matching message arrives.
                var isInitialized = await tcs.Task;
                var isNotificationListNotEmpty = await _checkIfNotificationListIsEmptyAction.CanExecute();
                var popupCanBeShown = isInitialized && isNotificationListNotEmpty;

                if (popupCanBeShown)
                {
                    // The dialogue is closed only when the popup can be shown.
                    await _notificationListViewModel.CloseImportantNotificationsDialogueAsync();
                }

                return popupCanBeShown;
            }
            catch
            {
                return false;
            }
        }
    }
}
