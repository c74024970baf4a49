using System.Text.Json;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants;

/// <summary>
/// The Application Insights settings used until the API's are stored under "appInsightsLogSettings":
/// warnings and errors, custom events, no dependencies.
/// </summary>
public static class AppInsightsLogSettingsKeyAndDefaultValue
{
    public const string APP_INSIGHTS_LOG_SETTINGS_KEY = "appInsightsLogSettings";

    /// <summary>
    /// The defaults as the preferences hold them (System.Text.Json, as PreferencesService reads
    /// them).
    /// </summary>
    public static readonly string DEFAULT_APP_INSIGHTS_LOG_SETTINGS_VALUE = JsonSerializer.Serialize(CreateDefault());

    public static AppInsightsSettingsDto CreateDefault() => new()
    {
        MinimalLogLevel = LogSeverityLevel.Warning,
        LogCustomEvents = true,
        LogDependencies = false
    };
}
