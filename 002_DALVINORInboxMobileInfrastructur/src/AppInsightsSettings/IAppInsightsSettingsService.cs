namespace DALVINOR.Inbox.Mobile.Infrastructure.AppInsightsSettings;

/// <summary>
/// Service for application insights settings management
/// </summary>
public interface IAppInsightsSettingsService
{
    /// <summary>
    /// This method gets the application insights settings from the API and stores it in the device memory for later use
    /// </summary>
    Task SetToPreferencesAppInsightsSettingsAsync();
}
