namespace DALVINOR.Inbox.Mobile.Infrastructure.DeviceAndAppInfo;

/// <summary>
/// The app version and device the logs are sent from, filled by the app at startup.
/// </summary>
public class DeviceAndAppInfo
{
    public string AppVersion { get; set; }
    public string DeviceModel { get; set; }
    public string OsVersion { get; set; }
}
