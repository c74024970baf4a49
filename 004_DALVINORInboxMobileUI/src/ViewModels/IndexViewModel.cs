/*
 * Picks the route the app opens at launch and prepares the shared state that route needs.
 * InitializeApplicationAsync refreshes connectivity and secure storage, gives the auth and
 * internet services to both API clients, then checks in turn for open modal pages, offline use
 * with a stored account, missing credentials, the Inbox page already being current, and a saved
 * push notification id. If none of these applies, it hands over to
 * GetRedirectRouteBasedOnApplicationVersionAsync, which chooses between auth settings, the about
 * page and the dashboard. The layout view model's nav menu, CurrentPageName and PageToReturn,
 * along with preference keys, carry state between these steps and other view models.
 */
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

/// <summary>
/// View model behind the startup page; its public methods return route strings, and an empty string
/// means no navigation.
/// </summary>
public class IndexViewModel : ViewModelBase
{
    #region Private Properties

    private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
    private readonly InboxApiSpecClientService _apiClient;
    private readonly IUserInfoService _userInfoService;
    private readonly IAuthorizationService _authorizationService;
    private readonly IDataSyncInitializer _dataSyncInitializer;
    private readonly IPreferencesService _preferencesService;
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly IAppVersionWrapper _appVersionWrapper;
    private readonly ReleaseNotesViewModel _releaseNotesViewModel;
    private readonly ApplicationAuthorizationViewModel _applicationAuthorizationViewModel;
    private readonly IInternetStateProvider _internet;
    private readonly FeaturePopupsViewModel _featurePopupsViewModel;
    private readonly SecureStorageHelper _secureStorageHelper;
    private readonly NotificationListViewModel _notificationListViewModel;
    private readonly InboxServiceMonitorApiClientService _apiServiceMonitorClient;
    private readonly IApplicationThemeManager _applicationThemeManager;
    private readonly IDataSyncClient _dataSyncClient;

    #endregion

    #region Constructors

    /// <summary>
    /// Some dependencies are passed on to the base class as well as kept here; _logger is not
    /// declared in this class.
    /// </summary>
    public IndexViewModel(
        IThemeResourceProvider themeResourceProvider,
        IMainPageNavigationWrapper mainPageNavigationWrapper,
        InboxApiSpecClientService apiClient,
        IUserInfoService userInfoService,
        IAuthorizationService authorizationService,
        IDataSyncInitializer dataSyncInitializer,
        IPreferencesService preferencesService,
        MainLayoutViewModel mainLayoutViewModel,
        IApplicationLifeCycleState applicationLifeCycleState,
        IInternetStateProvider internet,
        ILogger logger,
        IDataSyncClient dataSyncClient,
        IAppVersionWrapper appVersionWrapper,
        ReleaseNotesViewModel releaseNotesViewModel,
        ApplicationAuthorizationViewModel applicationAuthorizationViewModel,
        FeaturePopupsViewModel featurePopupsViewModel,
        SecureStorageHelper secureStorageHelper,
        NotificationListViewModel notificationListViewModel,
        InboxServiceMonitorApiClientService apiServiceMonitorClient,
        IUserConfigurationService userConfigurationService,
        IApplicationThemeManager applicationThemeManager)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService, themeResourceProvider)
    {
        _mainPageNavigationWrapper = mainPageNavigationWrapper;
        _apiClient = apiClient;
        _userInfoService = userInfoService;
        _authorizationService = authorizationService;
        _dataSyncInitializer = dataSyncInitializer;
        _mainLayoutViewModel = mainLayoutViewModel;
        _preferencesService = preferencesService;
        _appVersionWrapper = appVersionWrapper;
        _releaseNotesViewModel = releaseNotesViewModel;
        _applicationAuthorizationViewModel = applicationAuthorizationViewModel;
        _internet = internet;
        _featurePopupsViewModel = featurePopupsViewModel;
        _secureStorageHelper = secureStorageHelper;
        _notificationListViewModel = notificationListViewModel;
        _apiServiceMonitorClient = apiServiceMonitorClient;
        _applicationThemeManager = applicationThemeManager;
        _dataSyncClient = dataSyncClient;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the first route whose condition matches, checked in the order below; any exception
    /// after the client setup falls back to "/dashboard".
    /// </summary>
    public async Task<string> InitializeApplicationAsync()
    {
        _logger.LogInformation($"Start {nameof(InitializeApplicationAsync)} ... ", nameof(InitializeApplicationAsync));
        // Refreshed before the read of IsOnline further down, so the offline branch uses the
        // current connection state.
        await _internet.InvalidateOnlineStateAsync();

        await _secureStorageHelper.EnsureSecureStorageAvailability();

        // Returning early with PageToReturn leaves the API clients, nav menu and data sync
        // untouched for this run.
        if (_mainPageNavigationWrapper.NavigationStackHasModalPages())
        {
            _logger.LogInformation($"{nameof(InitializeApplicationAsync)} NavigationStackHasModalPages", nameof(InitializeApplicationAsync));
            return _mainLayoutViewModel.PageToReturn;
        }

        // Both clients get the same auth and internet services before any initialization below can
        // issue requests through them.
        _apiClient.AuthorizationService = _authorizationService;
        _apiClient.InternetStateProvider = _internet;

        _apiServiceMonitorClient.AuthorizationService = _authorizationService;
        _apiServiceMonitorClient.InternetStateProvider = _internet;

        // The menu starts collapsed and is expanded again only on the path that ends in the
        // version check.
        _mainLayoutViewModel.CollapseNavMenu();

        try
        {
            bool isOnline = _internet.IsOnline;
            bool accountExists = _authorizationService.UserAccount != null;

            // Read before any branching so its state appears in the log line even when the offline
            // or login branch is taken.
            AccessTokenInfo? tokenInfo = await _authorizationService.GetTokenInfo();

            _logger.LogInformation($"{nameof(InitializeApplicationAsync)}: isOnline={isOnline}, accountExists={accountExists}, tokenInfoNotNull={tokenInfo?.AccessToken != null}, tokenInfoHasExpiredToken={tokenInfo?.HasExpiredToken}", nameof(InitializeApplicationAsync));

            // Offline without a stored account does not stop here and goes on to the credential
            // check, where a null account leads to "/login".
            if (!isOnline && accountExists)
            {
                _logger.LogInformation($"{nameof(InitializeApplicationAsync)} NavigateToDashboardInOfflineModeAsync", nameof(InitializeApplicationAsync));
                return await NavigateToDashboardInOfflineModeAsync();
            }

            // Used only in the log message below.
            bool isLoggedIn = _preferencesService.Get("isLoggedIn", false);
            // True when the account is null, because both ?. reads then give null. Example: an
            // account with an empty password but an employee number set gives false and carries on
            // online.
            bool notPerformOnlineOperations =
                string.IsNullOrEmpty(_authorizationService.UserAccount?.DalvinorPassword) &&
                string.IsNullOrEmpty(_authorizationService.UserAccount?.EmployeeNumber);

            if (notPerformOnlineOperations)
            {
                // The login page gets the website-style status bar and the device theme whatever
                // theme the user chose.
                WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(isWebsiteNavBarBackground: true));
                _applicationThemeManager.SetAppThemeToDeviceTheme();

                _logger.LogInformation($"{nameof(InitializeApplicationAsync)} isLoggedIn={isLoggedIn}, notPerformOnlineOperations={notPerformOnlineOperations}", nameof(InitializeApplicationAsync));
                _logger.LogInformation($"{nameof(InitializeApplicationAsync)} navigate to login", nameof(InitializeApplicationAsync));
                return "/login";
            }

            // Without a usable access token, user details and the data sync database path are not
            // set here, yet initialization still continues.
            if (tokenInfo != null && !string.IsNullOrEmpty(tokenInfo.AccessToken))
            {
                _userInfoService.SetUserDetails(tokenInfo.AccessToken);
                await _dataSyncInitializer.InitializeDataSyncDbPath(tokenInfo.UserId);
            }

            _logger.LogInformation($"{nameof(InitializeApplicationAsync)}: DataSyncDbPath initialized.", nameof(InitializeApplicationAsync));

            // The three tasks run concurrently, and a fault in any of them is rethrown here and
            // handled by the catch block.
            await Task.WhenAll(
                _mainLayoutViewModel.InitializeAsync(),
                _featurePopupsViewModel.InitializeViewModelAsync(),
                _dataSyncClient.PullNotificationsInfrascructureAsync());

            if (UserApplicationConfiguration.IsAutoThemeEnabled)
            {
                _applicationThemeManager.SetAppThemeToDeviceTheme();
            }

            // An empty route keeps the Inbox page on screen instead of navigating away from it.
            if (_mainLayoutViewModel.CurrentPageName == "Inbox")
            {
                _logger.LogInformation($"{nameof(InitializeApplicationAsync)}: CurrentPageName is {_mainLayoutViewModel.CurrentPageName} ", nameof(InitializeApplicationAsync));
                return string.Empty;
            }

            // The saved id is only tested here and not cleared, so it still applies on the next
            // start while it stays in preferences.
            string? pushNotificationId = GetSavedPushNotificationId();
            if (!string.IsNullOrWhiteSpace(pushNotificationId))
            {
                _mainLayoutViewModel.CurrentPageName = "Inbox";
                _logger.LogInformation($"{nameof(InitializeApplicationAsync)}: perform navigate to /notification-list ", nameof(InitializeApplicationAsync));
                return "/notification-list";
            }

            // Reaching this point means the dashboard flow, so the menu is expanded and the page
            // name is set before the version check.
            _mainLayoutViewModel.ExpandNavMenu();
            _mainLayoutViewModel.CurrentPageName = "Dashboard";

            _logger.LogInformation($"{nameof(InitializeApplicationAsync)}: {nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}", nameof(InitializeApplicationAsync));
            return await GetRedirectRouteBasedOnApplicationVersionAsync();
        }
        catch (Exception ex)
        {
            // The fallback resets the menu, status bar and theme so the dashboard shows in the
            // same state as after a failed start.
            _logger.LogError(ex, $"{nameof(InitializeApplicationAsync)}: Something went wrong.", nameof(InitializeApplicationAsync));
            _mainLayoutViewModel.CollapseNavMenu();
            WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(isWebsiteNavBarBackground: true));
            _applicationThemeManager.SetAppThemeToDeviceTheme();
            return "/dashboard";
        }
    }

    /// <summary>
    /// Checked in order: a pending redirect after failed authorization, then a first run with no
    /// stored version, then release notes for a version change.
    /// </summary>
    public virtual async Task<string> GetRedirectRouteBasedOnApplicationVersionAsync()
    {
        if (_applicationAuthorizationViewModel.ShouldBeRedirectedAfterUnsuccessfulAuthorization)
        {
            // The flag is cleared before returning, so the auth settings redirect happens once per
            // failed authorization.
            _applicationAuthorizationViewModel.ShouldBeRedirectedAfterUnsuccessfulAuthorization = false;
            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: Should be redirected after unsuccessful authorization", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: Navigate to /auth-settings", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            return "/auth-settings";
        }

        // Empty means no version has been stored yet; the current version is saved and no release
        // notes are shown for that start.
        var previousAppVersion = _preferencesService.GetFromDefault<string>("previousApplicationVersion", "");
        if (string.IsNullOrEmpty(previousAppVersion))
        {
            _preferencesService.SetToDefault("previousApplicationVersion", _appVersionWrapper.GetCurrentAppVersion());
            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: previousAppVersion = {previousAppVersion}", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: Navigate to /dashboard", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            return "/dashboard";
        }

        // Compares the stored version with the current app, presumably through the release notes
        // data.
        var areNewFeaturesAvailable = await _releaseNotesViewModel.CheckIfNewFeaturesAvailableAsync(previousAppVersion);
        if (areNewFeaturesAvailable)
        {
            // Saving the current version right away means the about page is shown once for this
            // update.
            _preferencesService.SetToDefault("previousApplicationVersion", _appVersionWrapper.GetCurrentAppVersion());

            // Marks the user as updating rather than new, and PageToReturn sends the about page
            // back to the dashboard.
            _featurePopupsViewModel.IsExistingUserUpdatedApp = true;
            _mainLayoutViewModel.PageToReturn = "Dashboard";

            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: {nameof(areNewFeaturesAvailable)} = {areNewFeaturesAvailable}", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: Navigate to /about", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
            return "/about";
        }

        _logger.LogInformation($"{nameof(GetRedirectRouteBasedOnApplicationVersionAsync)}: End InitializeApplicationAsync. Navigate to dashboard ... ", nameof(GetRedirectRouteBasedOnApplicationVersionAsync));
        return "/dashboard";
    }

    /// <summary>
    /// Lets callers outside the view model write to the same logger.
    /// </summary>
    public void PrintToLocalLog(string message)
    {
        _logger.LogInformation(message, nameof(PrintToLocalLog));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The default is an empty string, so a missing key gives "" rather than null, and the caller's
    /// whitespace check treats both alike.
    /// </summary>
    private string? GetSavedPushNotificationId()
    {
        return _preferencesService.GetFromDefault<string?>("pushNotificationId", "");
    }

    /// <summary>
    /// Used offline with a stored account; the database path comes from the stored token info,
    /// which gives null through the ?. chain when it is missing.
    /// </summary>
    private async Task<string> NavigateToDashboardInOfflineModeAsync()
    {
        await _dataSyncInitializer.InitializeDataSyncDbPath(_authorizationService.UserAccount?.AccessTokenInfo?.UserId);
        await _mainLayoutViewModel.InitializeAsync();

        // NavigateToPushDetails is read after InitializeAsync, so it reflects the state that
        // initialization leaves behind.
        return _mainLayoutViewModel.NavigateToPushDetails
            ? "/notification-list"
            : "/dashboard";
    }

    #endregion
}
