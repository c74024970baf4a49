/*
 * Drives sign-in and environment selection for the mobile inbox. Authorize sets up file logging,
 * starts a session and signs in with the employee number and password. It then records login state
 * in preferences, prepares the per-user data sync store, registers for push notifications and
 * loads the user's configuration. That configuration picks the start route: the welcome wizard for
 * a new user or a first login from this app, otherwise the route from IndexViewModel. The
 * Environment setter and SetEnvironmentContent switch the server context and API base URL to
 * another environment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.AppInsightsSettings;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using IAuthorizationService = DALVINOR.Inbox.Mobile.Infrastructure.IAuthorizationService;
using IMainPageNavigationWrapper = DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper.IMainPageNavigationWrapper;


namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public class AuthorizationViewModel : ViewModelBase
{
    #region Services
    private readonly IPreferencesService _preferencesService;
    private readonly IDataSyncClient _dataSyncClient;
    private readonly IUserInfoService _userInfoService;
    private readonly IAuthorizationService _authorizationService;
    private readonly IDataSyncInitializer _dataSyncInitializer;
    private readonly IPushNotificationRegistrationService _pushNotificationRegistrationService;
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly IndexViewModel _indexViewModel;
    private readonly IConfigurationManager _configurationManager;
    private readonly InboxApiSpecClientService _inboxApiSpecClientService;
    private readonly ISessionInfoProvider _sessionInfo;
    private readonly IDeviceInstallationService _deviceInstallationService;
    private readonly FeaturePopupsViewModel _featurePopupsViewModel;
    private readonly IFileLoggerConfigurationService _onDeviceLoggerConfigurationService;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IFeedbackService _feedbackService;
    #endregion

    #region Properties

    private EnvironmentConfiguration _environment;
    public EnvironmentConfiguration Environment
    {
        get => _environment;
        set
        {
            // SetProperty runs first, so _environment already holds the new value when
            // InitEnvironmentVariables reads it at the end.
            SetProperty(ref _environment, value);

            _configurationManager.ServerContext.SetCurrentEnv(value);
            // The API client's base URL comes from the new environment, so later API calls go to
            // that environment's server.
            _inboxApiSpecClientService.BaseUrl = Environment.ApiConfiguration_BASE_URL;
            _configurationManager.ServerContext.SetCurrentServices(Environment);

            InitEnvironmentVariables();
        }
    }

    private List<EnvironmentConfiguration> _environmentsList;
    public List<EnvironmentConfiguration> EnvironmentsList
    {
        get => _environmentsList;
        set => SetProperty(ref _environmentsList, value);
    }

    private List<EnvironmentConfiguration> _environmentsListForDisplay;
    /// <summary>
    /// Computed once in the constructor from the starting environment; changing Environment later
    /// does not rebuild it here.
    /// </summary>
    public List<EnvironmentConfiguration> EnvironmentsListForDisplay
    {
        get => _environmentsListForDisplay;
        set => SetProperty(ref _environmentsListForDisplay, value);
    }
    /// <summary>
    /// Set by ConfigureFileLogging from the result of configuring the file logger.
    /// </summary>
    public bool IsOnDeviceLogsEnabled { get; set; }

    #endregion


    private readonly NotificationListViewModel _notificationListViewModel;
    private readonly IAppInsightsSettingsService _appInsightsSettingsService;
    private readonly IStatusIndicatorServive _statusIndicatorServive;

    public AuthorizationViewModel(IThemeResourceProvider themeResourceProvider, IMainPageNavigationWrapper mainPageNavigationWrapper, IPreferencesService preferencesService, IDataSyncClient dataSyncClient,
        IUserInfoService userInfoService, IAuthorizationService authorizationService, IDataSyncInitializer dataSyncInitializer,
        IPushNotificationRegistrationService pushNotificationRegistrationService, MainLayoutViewModel mainLayoutViewModel,
        IApplicationLifeCycleState applicationLifeCycleState, ILogger logger, IndexViewModel indexViewModel, IConfigurationManager configurationManager, InboxApiSpecClientService inboxApiSpecClientService,
        ISessionInfoProvider sessionInfo, FeaturePopupsViewModel featurePopupsViewModel, NotificationListViewModel notificationListViewModel, IFileLoggerConfigurationService onDeviceLoggerConfigurationService, IUserConfigurationService userConfigurationService, IFeedbackService feedbackService, IAppInsightsSettingsService appInsightsSettingsService, IStatusIndicatorServive statusIndicatorServive)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService, themeResourceProvider)
    {
        _preferencesService = preferencesService;
        _dataSyncClient = dataSyncClient;
        _userInfoService = userInfoService;
        _authorizationService = authorizationService;
        _dataSyncInitializer = dataSyncInitializer;
        _pushNotificationRegistrationService = pushNotificationRegistrationService;
        _mainLayoutViewModel = mainLayoutViewModel;
        _indexViewModel = indexViewModel;
        _configurationManager = configurationManager;
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _sessionInfo = sessionInfo;
        _featurePopupsViewModel = featurePopupsViewModel;
        // Assigns the field directly, so the setter's server-context updates do not run during
        // construction.
        _environment = configurationManager.ServerContext.Current;
        _environmentsList = configurationManager.ServerContext.GetAllAvailableEnvironments();
        // Holds every environment except the current one, matched by DiscoveryEnvironment. For
        // example, with three environments of which one is current, two remain.
        _environmentsListForDisplay = _environmentsList.Where(x => x.DiscoveryEnvironment != _environment.DiscoveryEnvironment).ToList();
        _notificationListViewModel = notificationListViewModel;
        _appInsightsSettingsService = appInsightsSettingsService;
        _statusIndicatorServive = statusIndicatorServive;
        _onDeviceLoggerConfigurationService = onDeviceLoggerConfigurationService;
        _userConfigurationService = userConfigurationService;
        _feedbackService = feedbackService;
    }

    /// <summary>
    /// Authorize with cloud
    /// </summary>
    /// <param name="employeeNumber"></param>
    /// <param name="dalvinorPassword"></param>
    /// <returns>Page which should be redirected on application launch regarding user configuration</returns>
    public async Task<string> Authorize(string employeeNumber, string dalvinorPassword)
    {
        try
        {
            // File logging is configured before the session starts and sign-in is attempted, so it
            // is in place before any of the steps below.
            await ConfigureFileLogging();

            _sessionInfo.StartNewSession();
            var authResult = await _authorizationService.SignInADFSAsync(employeeNumber, dalvinorPassword);

            // A missing result or a blank access token ends the flow on the login page without
            // setting any logged-in state.
            if (authResult is null || string.IsNullOrWhiteSpace(authResult?.AccessToken))
            {
                _logger.LogWarning("Authorize authResult = null or AccessToken = null", nameof(Authorize));
                return "/login";
            }
            _preferencesService.Set("isLoggedIn", true);
            // The employee number is saved under this preference key, forceLogin is cleared, and
            // first launch is marked as done.
            _preferencesService.SetToDefault("000000", employeeNumber);
            _preferencesService.SetToDefault("forceLogin", false);
            _preferencesService.Set("isFirstTimeLaunch", false);
            await _appInsightsSettingsService.SetToPreferencesAppInsightsSettingsAsync();

            // The data sync store path depends on the signed-in user id, so it is set before any
            // of the data sync pulls, pushes or reads below.
            await _dataSyncInitializer.InitializeDataSyncDbPath(authResult.UserId);

            _userInfoService.SetUserDetails(authResult.AccessToken);

            await _pushNotificationRegistrationService.RegisterDeviceForPushNotifications(true);

            _preferencesService.SetToDefault("isPushNotificationGranted", true);

            await _dataSyncClient.PullUserConfigurationAsync();

            _feedbackService.InvalidateFeedbackRoute();

            // A null configuration after the pull is how a new user is detected.
            var userConfigurationDto = await _dataSyncClient.GetCurrentUserConfigurationAsync();
            var isNewUser = userConfigurationDto is null;

            _dataSyncClient.PullNotificationsInfrascructureAsync();

            // These three initializations run concurrently, and a failure in any of them
            // propagates to the catch below.
            await Task.WhenAll([
                _mainLayoutViewModel.InitializeAsync(),
                _featurePopupsViewModel.InitializeViewModelAsync(),
                _statusIndicatorServive.InitializeIncidentsAsync()]);

            // Runs on the thread pool without being awaited, so opening the last survey neither
            // delays the returned route nor reports errors to this catch.
            _ = Task.Run(_notificationListViewModel.OpenLastSurveyAsync);

            if (isNewUser)
            {
                // For a new user, local settings are reset, a default configuration is created and
                // pushed, and the wizard is set with the menu collapsed.
                _userConfigurationService.ResetLocalConfigurationToDefault();

                await CreateCurrentUserDefaultConfigurationAsync();
                _mainLayoutViewModel.CollapseNavMenu();
                _mainLayoutViewModel.SetCurrentPageToWizard();
            }
            else
            {
                // An existing user without the mobile-login flag gets it set and pushed, then goes
                // through the welcome wizard. This return skips the version-based redirect below.
                if (!userConfigurationDto.LoggedInFromDalvinorMobile)
                {
                    userConfigurationDto.LoggedInFromDalvinorMobile = true;

                    await _dataSyncClient.UpdateConfigurationForCurrentUserAsync(userConfigurationDto);

                    await _dataSyncClient.PushUserConfigurationAsync();
                    SetUserAppPreferences(userConfigurationDto);

                    _mainLayoutViewModel.CollapseNavMenu();
                    _mainLayoutViewModel.SetCurrentPageToWizard();
                    return ApplicationRoutes.WIZARD_WELCOME;
                }
                SetUserAppPreferences(userConfigurationDto);

                _mainLayoutViewModel.ExpandNavMenu();
            }

            // Only users already flagged for this app reach IndexViewModel, where the route
            // depends on the application version.
            var route = isNewUser ? ApplicationRoutes.WIZARD_WELCOME : await _indexViewModel.GetRedirectRouteBasedOnApplicationVersionAsync();

            return route;
        }
        catch (Exception ex)
        {
            // Failures whose message reports an invalid username or password are not logged,
            // unless the service already reports a login. Every other failure is logged.
            if ((!ex.Message.Contains("Invalid 'username' or 'password'")) || _authorizationService.IsLoggedIn)
            {
                _logger.LogError(ex, "Error when authorizing.", nameof(Authorize));
            }
            // If sign-in succeeded but a later step failed, the user still goes to the dashboard;
            // otherwise they return to login.
            return _authorizationService.IsLoggedIn ? "/dashboard" : "/login";
        }
    }

    /// <summary>
    /// Set file logger based on its remote configuration.
    /// </summary>
    private async Task ConfigureFileLogging()
    {
        // The remote configuration is pulled before the logger is configured, and the boolean
        // result records whether on-device logging is on.
        await _onDeviceLoggerConfigurationService.PullLoggerConfigurationFromRemoteAsync();
        IsOnDeviceLogsEnabled = await _onDeviceLoggerConfigurationService.ConfigureFileLoggerAsync();
    }

    private async Task CreateCurrentUserDefaultConfigurationAsync()
    {
        try
        {
            var currentUserTokenInfo = await _authorizationService.GetTokenInfo();
            // Defaults for a new user: light theme with auto theme on, medium font, all push
            // notifications, and only the mobile-login flag set.
            await _dataSyncClient.CreateConfigurationForCurrentUserAsync(new DataSyncUserConfigurationDto
            {
                UserId = currentUserTokenInfo.UserId,
                Theme = ApplicationTheme.Light,
                FontSize = ApplicationFontSizes.Medium,
                NotificationSettings = PushNotificationType.All,
                LoggedInFromDalvinorMobile = true,
                LoggedInFromSentinel = false,
                LoggedInFromCommuteInfo = false,
                IsAutoThemeEnabled = true

            });
            await _dataSyncClient.PushUserConfigurationAsync();
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so Authorize still sends the new user to the wizard
            // even if no configuration was saved.
            _logger.LogError(ex, "Error creating user configuration.", nameof(CreateCurrentUserDefaultConfigurationAsync));
        }
    }

    //save selected environment
    public void SetEnvironmentContent(EnvironmentType env)
    {
        // Reassigning only on a change avoids rerunning the setter's server-context updates.
        // FirstOrDefault yields null when no environment matches.
        if (Environment.DiscoveryEnvironment != env)
        {
            Environment = _configurationManager.ServerContext.GetAllAvailableEnvironments().Where(e => e.DiscoveryEnvironment == env).ToList().FirstOrDefault();
        }

        // The route-name map is cleared even when the environment is unchanged.
        ApplicationRoutes.ClearRoutesNamesMap();
    }

    //init environment variables based on env and continue
    private void InitEnvironmentVariables()
    {
        // The null guard skips the server-context updates when no environment is set.
        if (_environment != null)
        {
            _configurationManager.ServerContext.SetCurrentEnv(_environment);
            _configurationManager.ServerContext.SetCurrentServices();
        }
    }
}
