/*
 * Fetches the Application Insights log settings from the Inbox API and writes them as JSON text
 * under APP_INSIGHTS_LOG_SETTINGS_KEY in the device preferences. That key first holds the defaults
 * from AppInsightsLogSettingsKeyAndDefaultValue. The API's answer replaces them only when the call
 * and the store both succeed.
 */
using System.Text.Json;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.AppInsightsSettings;

public class AppInsightsSettingsService : IAppInsightsSettingsService
{
    private readonly IInboxApiSpecClientService _inboxApiSpecClientService;
    private readonly IPreferencesService _preferencesService;
    private readonly ILogger _logger;

    public AppInsightsSettingsService(IInboxApiSpecClientService inboxApiSpecClientService, IPreferencesService preferencesService, ILogger logger)
    {
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _preferencesService = preferencesService;
        _logger = logger;
    }

    /// <summary>
    /// Stored as System.Text.Json text, the form GetFromPreferencesAppInsightsSettings reads; on
    /// failure the stored settings stay.
    /// </summary>
    public async Task SetToPreferencesAppInsightsSettingsAsync()
    {
        try
        {
            // If the API answers with JSON null, settings is null and the stored text becomes
            // "null".
            var settings = await _inboxApiSpecClientService.AppInsightsSettingsAsync(ApiConfiguration.API_VERSION);
            _preferencesService.SetToDefault(AppInsightsLogSettingsKeyAndDefaultValue.APP_INSIGHTS_LOG_SETTINGS_KEY, JsonSerializer.Serialize(settings));
        }
        catch (Exception ex)
        {
            // Any exception is logged and swallowed, whether from the network, an ApiException or
            // the store, so callers never see a failure.
            _logger.LogError(ex, "Error getting the application insights settings", nameof(SetToPreferencesAppInsightsSettingsAsync));
        }
    }
}
