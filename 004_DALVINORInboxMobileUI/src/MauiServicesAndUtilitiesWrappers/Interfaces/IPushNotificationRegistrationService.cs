namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IPushNotificationRegistrationService
{
    /// <summary>
    /// forceUserInstallationCleanUp defaults to false, so callers that omit it get the plain
    /// registration.
    /// </summary>
    Task RegisterDeviceForPushNotifications(bool forceUserInstallationCleanUp = false);

    /// <summary>
    /// Refreshes the device's push notification registration.
    /// </summary>
    Task RefreshRegistrationAsync();

    Task DeRegisterDeviceAsync();

    void DeviceBecameOnline();
}
