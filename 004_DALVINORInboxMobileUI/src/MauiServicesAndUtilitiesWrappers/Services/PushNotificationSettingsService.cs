/*
 * Tracks whether Android currently allows this app to post notifications. The state is exposed as
 * an observable property and also through a plain event. RequestPushNotificationsPremission reads
 * the POST_NOTIFICATIONS permission on the main thread. When the result differs from the stored
 * value, it updates the property and broadcasts UpdateAllowDeviceNotificationsToggleMessage.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class PushNotificationSettingsService : ObservableObject, IPushNotificationSettingsService
    {
        private bool _isAppNotificationsAllowed;
        public bool AllowedToShowDeviceSettings { get; set; }
        public bool IsAppNotificationsAllowed
        {
            get => _isAppNotificationsAllowed;
            // SetProperty raises PropertyChanged only when the value changes. The event and the
            // flag assignment run on every set, even when the value is the same.
            set
            {
                SetProperty(ref _isAppNotificationsAllowed, value);
                OnAppNotificationsAllowedUpdated?.Invoke();
                // Because this runs last, the false set by UpdatePushNotificationsEnabledIfNeeded
                // is visible only to handlers running inside this setter. Afterwards the flag is
                // true again.
                AllowedToShowDeviceSettings = true;
            }
        }

        public event Action OnAppNotificationsAllowedUpdated;

        /// <summary>
        /// Only reads the current grant state on the main thread; no permission prompt is shown
        /// here.
        /// </summary>
        public void RequestPushNotificationsPremission()
        {
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                var newValue = AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Microsoft.Maui.ApplicationModel.Platform.AppContext,
                    global::Android.Manifest.Permission.PostNotifications) == global::Android.Content.PM.Permission.Granted;

                UpdatePushNotificationsEnabledIfNeeded(newValue);
            });
        }

        private void UpdatePushNotificationsEnabledIfNeeded(bool newValue)
        {
            if (IsAppNotificationsAllowed != newValue)
            {
                AllowedToShowDeviceSettings = false;
                IsAppNotificationsAllowed = newValue;
                // Sent after the property and the event have been updated, so receivers see the
                // new value.
                WeakReferenceMessenger.Default.Send(new UpdateAllowDeviceNotificationsToggleMessage());
            }
        }
    }
}
