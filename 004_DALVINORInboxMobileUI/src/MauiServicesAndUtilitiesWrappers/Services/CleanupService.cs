/*
 * Clears the signed-in user's data from the device in one fixed sequence. It zeroes the
 * unread-notification count, deregisters push notifications when a token can be found, and deletes
 * the user's offline sync database. It then drops the MSAL authentication result, resets
 * preferences, theme and the stored account, and finally drops the contact-list database and logs
 * out of the Papyrus service. Every call is awaited in turn and nothing here catches, so an
 * exception from any step stops the steps after it, except inside RemoveLoggedInUserDb, which logs
 * its own errors.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class CleanupService : ICleanupService
{
    private readonly IAuthorizationService _authorizationService;
    private readonly IPushNotificationRegistrationService _pushNotificationRegistrationService;
    private readonly IDataSyncInitializer _dataSyncInitializer;
    private readonly IPreferencesService _preferencesService;
    private readonly IConfigurationManager _configurationManager;
    private readonly IApplicationThemeManager _applicationThemeManager;
    private readonly IUserAccountService _userAccountService;
    private readonly IContactListService _contactListService;
    private readonly IPapyrusService _papyrusService;

    public CleanupService(IAuthorizationService authorizationService,
        IPushNotificationRegistrationService pushNotificationRegistrationService,
        IDataSyncInitializer dataSyncInitializer,
        IPreferencesService preferencesService,
        IConfigurationManager configurationManager,
        IApplicationThemeManager applicationThemeManager,
        IUserAccountService userAccountService,
        IContactListService contactListService,
        IPapyrusService papyrusService)
    {
        _authorizationService = authorizationService;
        _pushNotificationRegistrationService = pushNotificationRegistrationService;
        _dataSyncInitializer = dataSyncInitializer;
        _preferencesService = preferencesService;
        _configurationManager = configurationManager;
        _applicationThemeManager = applicationThemeManager;
        _userAccountService = userAccountService;
        _contactListService = contactListService;
        _papyrusService = papyrusService;
    }

    public async Task CleanCurrentUserDataAsync()
    {
        //UPDATE UI
        WeakReferenceMessenger.Default.Send(new CountOfUnreadNotificationsChangedMessage
        {
            CountOfUnreadNotifications = 0
        });

        // Deregistration first uses the in-memory token when it is non-blank and HasExpiredToken
        // is exactly false. A null account makes that comparison null rather than false, so
        // control falls to the else branch, which deregisters only if GetTokenInfo returns stored
        // token info. With neither, the device stays registered and cleanup continues.
        if (!string.IsNullOrWhiteSpace(_authorizationService.UserAccount?.AccessTokenInfo?.AccessToken) &&
            _authorizationService.UserAccount?.AccessTokenInfo?.HasExpiredToken == false)
        {
            await _pushNotificationRegistrationService.DeRegisterDeviceAsync();
        }
        else if ((await _authorizationService.GetTokenInfo()) != null)
        {
            await _pushNotificationRegistrationService.DeRegisterDeviceAsync();
        }

        // This runs before the MSAL cache and the authorization service are cleared.
        // RemoveLoggedInUserDb finds the user id through GetTokenInfo to locate the database
        // files, and it deletes nothing if that returns null.
        await _dataSyncInitializer.RemoveLoggedInUserDb();

        await _authorizationService.RemoveAuthenticationResultFromMsalCache();

        //keep app insights log settings
        var appInsightsLogSettingsValue = _preferencesService.GetFromDefault("appInsightsLogSettings",
            AppInsightsLogSettingsKeyAndDefaultValue.DEFAULT_APP_INSIGHTS_LOG_SETTINGS_VALUE);
        // ClearFromDefault wipes every default preference. The Application Insights log setting is
        // therefore read first, falling back to its default constant, and written back right
        // after.
        _preferencesService.ClearFromDefault();
        _preferencesService.SetToDefault("appInsightsLogSettings", appInsightsLogSettingsValue);

        // After the wipe, the current discovery environment is stored as text and forceLogin is
        // set. isLoggedIn is written through Set rather than SetToDefault.
        _preferencesService.SetToDefault("latestEnvironment", _configurationManager.ServerContext.Current.DiscoveryEnvironment.ToString());
        _preferencesService.SetToDefault("forceLogin", true);
        _preferencesService.Set("isLoggedIn", false);

        _applicationThemeManager.SetAppThemeToDeviceTheme();

        await _userAccountService.RemoveUserAccountAsync();
        _authorizationService.ClearService();

        await _contactListService.DropLocalDatabaseAsync();
        await _papyrusService.LogoutAsync();
    }
}
