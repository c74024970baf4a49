/*
 * Exposes settable notification permission flags, an update event, and a request for push
 * notification permission.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IPushNotificationSettingsService
{
    bool IsAppNotificationsAllowed { get; set; }
    bool AllowedToShowDeviceSettings { get; set; }
    event Action OnAppNotificationsAllowedUpdated;
    void RequestPushNotificationsPremission();
}
