/*
 * Keeps the user's theme, font, notification and login-source settings in step between the sync
 * client's remote copy, the device preferences and the live theme resources. A pull refreshes the
 * sync client, reads the current DTO and writes it locally. A push does the same refresh first,
 * overlays only the caller's theme and auto-theme flag, updates and pushes the DTO, then writes it
 * locally. Every local write ends in the UserConfiguration overload of
 * SetConfigurationToLocalStore, which swaps the merged theme dictionary, saves the settings as
 * JSON under "applicationPreferences" and broadcasts a UserConfigurationUpdatedMessage. Reads
 * parse that same key, with a built-in JSON default when it is absent.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Services;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Infrastructure.AppConfiguration
{
    public class UserConfigurationService : IUserConfigurationService
    {
        private readonly IDataSyncClient _dataSyncClient;
        private readonly IThemeResourceProvider _themeResourceProvider;
        private readonly IPreferencesService _preferencesService;

        public UserConfigurationService(IDataSyncClient dataSyncClient,
            IThemeResourceProvider themeResourceProvider,
            IPreferencesService preferencesService)
        {
            _dataSyncClient = dataSyncClient;
            _themeResourceProvider = themeResourceProvider;
            _preferencesService = preferencesService;
        }

        #region Public

        public async Task PullConfigurationFromRemoteAsync()
        {
            // Refreshes from the remote side before the current DTO is read below.
            await _dataSyncClient.PullUserConfigurationAsync();

            DataSyncUserConfigurationDto userConfigurationDto = await _dataSyncClient.GetCurrentUserConfigurationAsync();
            // With no DTO the call ends here, so the local store, theme and listeners are left
            // untouched.
            if (userConfigurationDto == null) return;

            SetConfigurationToLocalStore(userConfigurationDto);
        }

        public async Task PushConfigurationToRemoteAsync(UserConfiguration userConfiguration)
        {
            // A pull runs before the edit, so the caller's values are applied to the fetched DTO
            // and its other fields, such as font size and notifications, keep the values that came
            // back from the pull.
            await _dataSyncClient.PullUserConfigurationAsync();

            DataSyncUserConfigurationDto userConfigurationDto = await _dataSyncClient.GetCurrentUserConfigurationAsync();
            // With no DTO the caller's settings are neither pushed nor saved locally.
            if (userConfigurationDto == null) return;

            // Only these two fields come from the caller; every other field in the caller's object
            // is ignored.
            userConfigurationDto.Theme = userConfiguration.Theme;
            userConfigurationDto.IsAutoThemeEnabled = userConfiguration.IsAutoThemeEnabled;
            await _dataSyncClient.UpdateConfigurationForCurrentUserAsync(userConfigurationDto);
            await _dataSyncClient.PushUserConfigurationAsync();
            // The local copy is built from the DTO, so IsDark follows the pushed Theme and not the
            // caller's IsDark.
            SetConfigurationToLocalStore(userConfigurationDto);
        }

        public UserConfiguration GetConfigurationFromLocalStore()
        {
            // When the key is absent, the default JSON is parsed with the numeric and false values
            // it holds as they stand. A stored value that deserializes to null yields a new
            // UserConfiguration.
            var userConfiguration = JsonConvert.DeserializeObject<UserConfiguration>(_preferencesService.GetFromDefault("applicationPreferences", "{\"IsDark\":false,\"FontSize\":1,\"PushNotificationSettings\":1,\"LoggedInFromSentinel\":false,\"LoggedInFromDalvinorMobile\":false,\"LoggedInFromCommuteInfo\":false}"));
            return userConfiguration ?? new UserConfiguration();
        }

        public void SetConfigurationToLocalStore(DataSyncUserConfigurationDto userConfigurationDto)
        {
            // IsDark is true only when Theme is ApplicationTheme.Dark; for example, a Light theme
            // gives false. The DTO's NotificationSettings maps to PushNotificationSettings.
            var userConfiguration = new UserConfiguration()
            {
                UserId = userConfigurationDto.UserId,
                IsDark = userConfigurationDto.Theme == ApplicationTheme.Dark,
                Theme = userConfigurationDto.Theme,
                FontSize = userConfigurationDto.FontSize,
                PushNotificationSettings = userConfigurationDto.NotificationSettings,
                LoggedInFromDalvinorMobile = userConfigurationDto.LoggedInFromDalvinorMobile,
                LoggedInFromSentinel = userConfigurationDto.LoggedInFromSentinel,
                LoggedInFromCommuteInfo = userConfigurationDto.LoggedInFromCommuteInfo,
                IsAutoThemeEnabled = userConfigurationDto.IsAutoThemeEnabled
            };

            // Passes the mapped object to the overload that applies the theme, saves it and
            // notifies listeners.
            SetConfigurationToLocalStore(userConfiguration);
        }

        /// <summary>
        /// Clears the state back to first-run values: automatic light theme, medium font, all
        /// notifications, and a login flagged from DALVINOR Mobile only.
        /// </summary>
        public void ResetLocalConfigurationToDefault() 
        {
            var userConfiguration = new UserConfiguration()
            {
                IsAutoThemeEnabled = true,
                Theme = ApplicationTheme.Light,
                IsDark = false,
                FontSize = ApplicationFontSizes.Medium,
                PushNotificationSettings = PushNotificationType.All,
                LoggedInFromDalvinorMobile = true,
                LoggedInFromSentinel = false,
                LoggedInFromCommuteInfo = false
            };

            // UserId is left at its default, and the reset also switches the live theme to light
            // and notifies listeners.
            SetConfigurationToLocalStore(userConfiguration);
        }

        #endregion

        #region Private

        public void SetConfigurationToLocalStore(UserConfiguration userConfiguration)
        {
            // When no dictionary collection is returned, the theme swap is skipped, but the
            // settings are still saved and broadcast.
            var currentResourceDictionaries = _themeResourceProvider.GetCurrentRecourceDictionalry();
            if (currentResourceDictionaries != null) 
            {
                // The theme dictionary merged before (App.xaml's light one at start) makes way for
                // the chosen one, so the views read one theme.
                foreach (var theme in currentResourceDictionaries.Where(d => d is UI.Resources.Themes.LightTheme or UI.Resources.Themes.DarkTheme).ToList())
                {
                    currentResourceDictionaries.Remove(theme);
                }
                // The dictionary is chosen only by IsDark; Theme and IsAutoThemeEnabled play no
                // part here.
                currentResourceDictionaries.Add(userConfiguration.IsDark ? new UI.Resources.Themes.DarkTheme() : new UI.Resources.Themes.LightTheme());
            }

            var appPreferences = JsonConvert.SerializeObject(userConfiguration);
            _preferencesService.SetToDefault("applicationPreferences", appPreferences);

            // Listeners receive the same object that was just serialized.
            WeakReferenceMessenger.Default.Send(new UserConfigurationUpdatedMessage(userConfiguration));
        }
        #endregion

    }
}
