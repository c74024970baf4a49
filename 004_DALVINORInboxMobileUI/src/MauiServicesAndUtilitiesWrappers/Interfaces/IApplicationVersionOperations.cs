namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

/// <summary>
/// Groups the app version check, a settable supported flag, and opening the platform store listing.
/// </summary>
public interface IApplicationVersionOperations
{
    /// <summary>
    /// Checks if the current app version is the minimum supported version.
    /// </summary>
    public Task<bool> GetMinimumSupportedAppVersionAsync();
    /// <summary>
    /// Is the application version supported?
    /// </summary>
    bool IsApplicationVersionSupported { get; set; }
    /// <summary>
    /// Open up Store Versions of the current platform app version.
    /// </summary>
    public Task OpenApplicationInStore();
}
