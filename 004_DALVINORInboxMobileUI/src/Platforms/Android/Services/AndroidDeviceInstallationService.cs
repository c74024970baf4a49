namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

using global::Android.Content;
using global::Android.Gms.Common;
using global::Android.OS;
using global::Android.Provider;
using Infrastructure.Logger;
using Microsoft.Maui.ApplicationModel;
using Core.Interfaces;
using Core.Models;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

public class AndroidDeviceInstallationService(ILogger logger) : Core.Interfaces.IDeviceInstallationService
{
  private readonly ILogger _logger = logger;

  /// <summary>
  /// Firebase Cloud Messaging token
  /// </summary>
  public string Token { get; set; }

  /// <summary>
  /// Property for adding to the device entry creation to lookup if push notification is enabled
  /// </summary>
  public bool IsPushNotificationAllowed { get; set; }

  /// <summary>
  /// FCM push depends on Google Play services being available on the device.
  /// </summary>
  public bool IsNotificationsSupported => GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Platform.CurrentActivity?.ApplicationContext) == ConnectionResult.Success;

  /// <summary>
  /// Returns the device's ANDROID_ID, or null when there is no current activity context.
  /// </summary>
  public string GetDeviceId()
  {
    if (Platform.CurrentActivity?.ApplicationContext == null)
    {
      _logger.LogError("Content resolver is null. Device id could not be retrieved", nameof(GetDeviceId));
      return null;
    }

    return Settings.Secure.GetString(Platform.CurrentActivity.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
  }

  /// <summary>
  /// Returns null if Play services are missing or no FCM token has arrived yet; callers must handle
  /// null.
  /// </summary>
  public DeviceInstallation GetDeviceInstallation()
  {
    if (!IsNotificationsSupported)
    {
      _logger.LogWarning("Notifications is not supported", nameof(GetDeviceInstallation));
      return null;
    }

    if (string.IsNullOrWhiteSpace(Token))
    {
      _logger.LogWarning("Unable to resolve token for FCM", nameof(GetDeviceInstallation));
      return null;
    }

    // InstallationId can still be null here if no activity context exists. DeviceModel reads like
    // "Pixel 7 Android 14 - DALVINOR Pilot(1.2.0)".
    return new DeviceInstallation
    {
      InstallationId = GetDeviceId(),
      Platform = "fcmv1",
      PushChannel = Token,
      DeviceModel = Build.Model + " Android " + Build.VERSION.Release + " - DALVINOR Pilot(" + AppInfo.Current.VersionString + ")"
    };
  }
}
