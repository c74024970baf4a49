/*
 * Wraps MAUI Preferences key-value storage behind IPreferencesService. It offers typed get and set
 * helpers, removal and clearing, and fixed-key read-only flags that return false, or an empty
 * string, when the key was never stored. It also deserializes a JSON settings blob.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using System.Text.Json;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;

public class PreferencesService : IPreferencesService
{
    /// <summary>
    /// Static twin of GetFromDefault for callers that have no injected instance.
    /// </summary>
    public static T GetFromDefaultStatic<T>(string key, T defaultValue) => Microsoft.Maui.Storage.Preferences.Default.Get(key, defaultValue);

    public T GetFromDefault<T>(string key, T defaultValue) => Microsoft.Maui.Storage.Preferences.Default.Get(key, defaultValue);

    public string Get(string key, string defaultValue) => Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);

    public bool Get(string key, bool defaultValue) => Microsoft.Maui.Storage.Preferences.Get(key, defaultValue);

    public void SetToDefault<T>(string key, T value) => Microsoft.Maui.Storage.Preferences.Default.Set(key, value);

    public void RemoveByKey(string key) => Microsoft.Maui.Storage.Preferences.Remove(key);

    public void Set(string key, bool value) => Microsoft.Maui.Storage.Preferences.Set(key, value);

    public void Set(string key, int value) => Microsoft.Maui.Storage.Preferences.Set(key, value);

    public void ClearFromDefault() => Microsoft.Maui.Storage.Preferences.Default.Clear();

    /// <summary>
    /// The generic parameter, not a concrete class, decides the target type of the deserialization.
    /// The stored JSON falls back to DEFAULT_APP_INSIGHTS_LOG_SETTINGS_VALUE when the key is
    /// absent, and malformed JSON makes JsonSerializer throw a JsonException.
    /// </summary>
    public AppInsightsSettingsDto GetFromPreferencesAppInsightsSettings<AppInsightsSettingsDto>()
    {
        string settingsString = Microsoft.Maui.Storage.Preferences.Default.Get(key: "appInsightsLogSettings", defaultValue: AppInsightsLogSettingsKeyAndDefaultValue.DEFAULT_APP_INSIGHTS_LOG_SETTINGS_VALUE);
        AppInsightsSettingsDto result = JsonSerializer.Deserialize<AppInsightsSettingsDto>(settingsString);
        return result;
    }

    public bool IsBiometryEnabled => Microsoft.Maui.Storage.Preferences.Get(key: "isBioEnabled", defaultValue: false);

    public bool IsPinCodeEnabled => Microsoft.Maui.Storage.Preferences.Get(key: "isPinCodeEnabled", defaultValue: false);

    public bool IsLoggedIn => Microsoft.Maui.Storage.Preferences.Get(key: "isLoggedIn", defaultValue: false);

    public string LoggedInUserId => Microsoft.Maui.Storage.Preferences.Get(key: "000000", defaultValue: "");

    public bool HasSABREAccount => Microsoft.Maui.Storage.Preferences.Get(key: "hasSABREAccount", defaultValue: false);

    public bool HasRESAccount => Microsoft.Maui.Storage.Preferences.Get(key: "hasRESAccount", defaultValue: false);

}
