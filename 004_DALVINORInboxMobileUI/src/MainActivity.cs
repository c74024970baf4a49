/*
 * Hosts the Android app as its launcher activity and links platform events to app services taken
 * from the MAUI service container. On creation it wipes local state on a first launch, asks for
 * notification permission, requests a Firebase push token, creates notification channels, handles
 * any notification tap in the launch intent, then asks a logged-in user for biometric or PIN
 * verification. Each resume checks connectivity and the token again and may ask for verification
 * again. When online it loads version limits, feature popups and incidents, and registers for
 * push. Messenger messages connect badges, backgrounding, touches and the splash overlay to the
 * rest of the app.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.Popups;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Firebase.Messaging;
using Microsoft.Extensions.DependencyInjection;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using Plugin.Fingerprint;
using ILogger = DALVINOR.Inbox.Mobile.Infrastructure.Logger.ILogger;
using IAuthorizationService = DALVINOR.Inbox.Mobile.Infrastructure.IAuthorizationService;
using ApplicationAuthorizationViewModel = DALVINOR.Inbox.Mobile.UI.ViewModels.ApplicationAuthorizationViewModel;
using FeaturePopupsViewModel = DALVINOR.Inbox.Mobile.UI.ViewModels.FeaturePopupsViewModel;
using NotificationListViewModel = DALVINOR.Inbox.Mobile.UI.ViewModels.NotificationListViewModel;

#nullable disable
namespace DALVINOR.Inbox.Mobile.UI
{
    /// <summary>
    /// With SingleTop, a notification tap while this activity is on top arrives through OnNewIntent
    /// instead of creating a new instance. The listed configuration changes are handled without
    /// recreating the activity.
    /// </summary>
    [Activity(
        Theme = "@style/Maui.SplashTheme", 
        MainLauncher = true, 
        LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation |
                               ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize |
                               ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity, Android.Gms.Tasks.IOnSuccessListener
    {
        #region Private members

        private IPushNotificationRegistrationService _pushNotificationRegistrationService;

        private readonly IDispatchKeyEventService _dispatchKeyEventService;

        private readonly IPushNotificationActionService _pushNotificationActionService;

        private readonly IAuthorizationService _authorizationService;

        private  IPreferencesService _preferencesService;

        private readonly IDeviceInstallationService _deviceInstallationService;

        private readonly MainLayoutViewModel _mainLayoutViewModel;

        private readonly UpdateDialogViewModel _updateDialogViewModel;

        private readonly ILogger _logger;

        private readonly IBiometricAuthenticationService _biometricAuthService;

        private readonly IApplicationVersionOperations _applicationVersionOperations;

        private readonly Infrastructure.Authorization.IUserAccountService _userAccountService;

        private readonly InboxApiSpecClientService _inboxApiClientService;

        private readonly Infrastructure.ServiceMonitor.InboxServiceMonitorApiClientService _inboxServiceMonitorApiClientService;

        private readonly ApplicationAuthorizationViewModel _applicationAuthorizationViewModel;

        private readonly INativePopupService _nativePopupService;

        private readonly Infrastructure.OfflineDataSync.LoggingHandler _loggingHandler;

        private readonly FeaturePopupsViewModel _featurePopupsViewModel;

        private readonly Infrastructure.InternetState.IInternetStateProvider _internetState;

        private readonly IDataSyncInitializer _dataSyncInitializer;

        private readonly IConfigurationManager _configurationManager;

        private readonly NotificationListViewModel _notificationListViewModel;

        private readonly Infrastructure.AppInsightsSettings.IAppInsightsSettingsService _appInsightsSettingsService;

        private readonly IStatusIndicatorServive _statusIndicatorServive;

        private readonly Infrastructure.UserApplications.IFileLoggerConfigurationService _fileLoggerConfigurationService;

        private readonly IApplicationThemeManager _applicationThemeManager;

        private readonly IPushNotificationSettingsService _pushNotificationSettingsService;

        /// <summary>
        /// Layout with the splash drawable, created lazily by AddOverlayInRootView and reused for
        /// each biometric or PIN prompt.
        /// </summary>
        private Android.Widget.LinearLayout _backGround;

        /// <summary>
        /// True while the overlay is attached to the content view. It stops the same view being
        /// added twice, which Android rejects because a view can have only one parent.
        /// </summary>
        private bool _isOverlayAdded;

        private string _base64EncodedContent;

        private bool _disposed;

        /// <summary>
        /// Set while DispatchKeyEvent handles a back key. A back event that arrives while it is set
        /// is consumed without calling the handler.
        /// </summary>
        private bool _handlingBackButtonPressed;
        /// <summary>
        /// Request code passed to RequestPermissions for the notification permission; Android
        /// returns it to OnRequestPermissionsResult.
        /// </summary>
        private const int PUSH_NOTIFICATIONS_REQUEST_CODE = 2023;

        /// <summary>
        /// Scratch values that are overwritten for each channel in CreatePushNotificationChannels;
        /// when it finishes they hold the values of the last channel.
        /// </summary>
        private string _channelId;

        private string _channelName;

        private string _pathToPushSound;

        private Android.Net.Uri _soundUri;

        /// <summary>
        /// Set while the PIN popup is open, so a resume during it does not open a second popup.
        /// </summary>
        private bool _isPinCodeCheckPopupShowing;

        /// <summary>
        /// Set while the work in OnResume is running. A resume that arrives while an earlier one is
        /// still awaiting skips everything after base.OnResume.
        /// </summary>
        private bool _onResumeProcessing;
        #endregion
        
        /// <summary>
        /// Resolves every dependency from MauiApplication.Current.Services with "as" casts, so an
        /// unregistered service leaves its field null instead of throwing. The container must
        /// already be built when the activity is constructed.
        /// </summary>
        public MainActivity()
        {
            _pushNotificationRegistrationService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IPushNotificationRegistrationService)) as IPushNotificationRegistrationService;
            _dispatchKeyEventService = Microsoft.Maui.MauiApplication.Current.Services.GetService(
                                          typeof(IDispatchKeyEventService)) as
                                      IDispatchKeyEventService;
            _pushNotificationActionService = Microsoft.Maui.MauiApplication.Current
                                                 .Services.GetService(typeof(IPushNotificationActionService)) as
                                             IPushNotificationActionService;
            _biometricAuthService = Microsoft.Maui.MauiApplication.Current.Services.GetService(
                                        typeof(IBiometricAuthenticationService)) as
                                    IBiometricAuthenticationService;
            _deviceInstallationService = Microsoft.Maui.MauiApplication.Current.Services.GetService(
                                             typeof(IDeviceInstallationService)) as
                                         IDeviceInstallationService;
            _logger = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(ILogger)) as ILogger;
            _mainLayoutViewModel = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(MainLayoutViewModel)) as MainLayoutViewModel;
            _updateDialogViewModel = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(UpdateDialogViewModel)) as UpdateDialogViewModel;
            _applicationVersionOperations = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IApplicationVersionOperations)) as IApplicationVersionOperations;
            _preferencesService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IPreferencesService)) as IPreferencesService;
            _authorizationService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IAuthorizationService)) as IAuthorizationService;
            _userAccountService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.Authorization.IUserAccountService)) as Infrastructure.Authorization.IUserAccountService;
            _inboxApiClientService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(InboxApiSpecClientService)) as InboxApiSpecClientService;
            _inboxServiceMonitorApiClientService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.ServiceMonitor.InboxServiceMonitorApiClientService)) as Infrastructure.ServiceMonitor.InboxServiceMonitorApiClientService;
            _applicationAuthorizationViewModel = Microsoft.Maui.MauiApplication.Current.Services
                                                     .GetService(typeof(ApplicationAuthorizationViewModel)) as
                                                 ApplicationAuthorizationViewModel;
            _nativePopupService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(INativePopupService)) as INativePopupService;
            _loggingHandler = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.OfflineDataSync.LoggingHandler)) as Infrastructure.OfflineDataSync.LoggingHandler;
            // Gives the resolved logger to the logging handler taken from the container; this runs
            // each time an activity is constructed.
            _loggingHandler.Logger = _logger;
            _featurePopupsViewModel = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(FeaturePopupsViewModel)) as FeaturePopupsViewModel;
            _internetState = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.InternetState.IInternetStateProvider)) as Infrastructure.InternetState.IInternetStateProvider;
            _dataSyncInitializer = Microsoft.Maui.MauiApplication.Current.Services
                                       .GetService(typeof(IDataSyncInitializer)) as
                                   IDataSyncInitializer;
            _configurationManager = Microsoft.Maui.MauiApplication.Current.Services
                                        .GetService(typeof(IConfigurationManager)) as
                                    IConfigurationManager;
            _notificationListViewModel = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(NotificationListViewModel)) as NotificationListViewModel;
            _appInsightsSettingsService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.AppInsightsSettings.IAppInsightsSettingsService)) as Infrastructure.AppInsightsSettings.IAppInsightsSettingsService;
            _statusIndicatorServive = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IStatusIndicatorServive)) as IStatusIndicatorServive;
            _fileLoggerConfigurationService = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(Infrastructure.UserApplications.IFileLoggerConfigurationService)) as Infrastructure.UserApplications.IFileLoggerConfigurationService;
            _applicationThemeManager = Microsoft.Maui.MauiApplication.Current.Services
                .GetService(typeof(IApplicationThemeManager)) as IApplicationThemeManager;
            _pushNotificationSettingsService = Microsoft.Maui.MauiApplication.Current.Services.GetService(typeof(IPushNotificationSettingsService)) as IPushNotificationSettingsService;
        }
        

        /// <summary>
        /// Because this is async void, Android regains control at the first await that does not
        /// complete at once. Everything after FirstTimeLaunchCheck can therefore run after the
        /// lifecycle has moved on to OnResume. Exceptions thrown after an await do not reach
        /// Android's caller.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Stores this activity as the parent window in PlatformConfig before any later step
            // needs it.
            PlatformConfig.Instance.ParentWindow = this;
            // Runs first, so leftover storage is wiped before the token and preferences are read
            // below.
            await FirstTimeLaunchCheck();
            RequestPushNotificationsPermissionForAndroid13AndAbove();
            GetFirebaseToken();
            CreatePushNotificationChannels();
            ProcessNotificationActions(Intent);
            // Lets the fingerprint plugin find the current activity when it shows a prompt.
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            // Installs the Android native handler factory; clients created through
            // HttpClientFactory afterwards use it.
            HttpClientFactory.Init(new NativeHttpMessageHandlerFactory_Android());

            // Registrations are keyed to this activity as recipient, and the weak reference
            // messenger does not keep the activity alive.
            WeakReferenceMessenger.Default.Register<CountOfUnreadNotificationsChangedMessage>(this, (_, m) =>
            {
                SetAppIconBadgeCounter(((int)m.CountOfUnreadNotifications.Value));
            });

            WeakReferenceMessenger.Default.Register<MoveAppToBackgroundMessage>(this, (_, m) =>
            {
                // Passing true moves the whole task to the back even when this is not the task's
                // root activity.
                MoveTaskToBack(true);
            });
            // The result is discarded here. GetTokenInfoAsync logs and swallows failures, so a
            // failed lookup does not stop the steps below.
            await GetTokenInfoAsync();
            // For a logged-in user only, the remote file-logger configuration is pulled first and
            // then applied.
            if (_authorizationService.IsLoggedIn)
            {
                await _fileLoggerConfigurationService.PullLoggerConfigurationFromRemoteAsync();
                await _fileLoggerConfigurationService.ConfigureFileLoggerAsync();
            }
            // Runs on every creation, whereas OnResume first asks IsAuthorizationRequired.
            await OpenEnabledApplicationAuthorizationAsync();
        }

        /// <summary>
        /// The flag defaults to true when the key is missing, so a fresh install triggers a full
        /// reset. The flag is written false only near the end, so an exception partway through
        /// repeats the reset on the next launch.
        /// </summary>
        private async Task FirstTimeLaunchCheck()
        {
            var isFirstTimeLaunch = _preferencesService.Get("isFirstTimeLaunch", true);
            if (isFirstTimeLaunch)
            {
                // The wipe runs in this order: secure storage, files on disk, the user database,
                // the cached MSAL result, in-memory authorization state, the stored account, then
                // preferences.
                SecureStorage.RemoveAll();
                ClearCacheAndData(Android.App.Application.Context);
                await _dataSyncInitializer.RemoveLoggedInUserDb();
                await _authorizationService.RemoveAuthenticationResultFromMsalCache();
                _authorizationService.ClearService();
                await _userAccountService.RemoveUserAccountAsync();
                _preferencesService.ClearFromDefault();
                // After the defaults are cleared, it stores the current discovery environment and
                // sets forceLogin to true.
                _preferencesService.SetToDefault<string>(
                    "latestEnvironment",
                    _configurationManager.ServerContext.Current.DiscoveryEnvironment.ToString());
                _preferencesService.SetToDefault("forceLogin", true);
                _preferencesService.Set("isLoggedIn", false);
                _applicationThemeManager.SetAppThemeToDeviceTheme();
                // The null callback means the result of removing the cookies is not observed.
                Android.Webkit.CookieManager.Instance?.RemoveAllCookies(null);
                _preferencesService.Set("isFirstTimeLaunch", false);
                // This only has an effect if the authorization service still reports a logged-in
                // user, since SetAppIconBadgeCounter checks that first.
                SetAppIconBadgeCounter(0);
            }
        }

        /// <summary>
        /// Public and static, so it can wipe storage from any context. The cache directories are
        /// deleted before the files and data directories.
        /// </summary>
        public static void ClearCacheAndData(Android.Content.Context context)
        {
            ClearCache(context);
            ClearData(context);
        }

        public static void ClearCache(Android.Content.Context context)
        {
            if (context != null)
            {
                // ExternalCacheDir can be null when external storage is unavailable;
                // DeleteRecursive returns early for null.
                DeleteRecursive(context.CacheDir);
                DeleteRecursive(context.ExternalCacheDir);
            }
        }
        
        public static void ClearData(Android.Content.Context context)
        {
            if (context != null)
            {
                // DataDir is the app's whole private data directory and contains FilesDir.
                // Deleting it also removes what remains, such as databases and shared preference
                // files.
                DeleteRecursive(context.FilesDir);
                DeleteRecursive(context.DataDir);
            }
        }

        /// <summary>
        /// Depth-first: children go before their parent because a non-empty directory cannot be
        /// deleted. The boolean result of Delete is not checked, so individual failures pass
        /// silently.
        /// </summary>
        private static void DeleteRecursive(Java.IO.File file)
        {
            if (file == null)
            {
                return;
            }

            // ListFiles returns null for a plain file or an unreadable directory, which ends the
            // recursion there.
            var children = file.ListFiles();
            if (children != null)
            {
                foreach (var child in children)
                {
                    DeleteRecursive(child);
                }
            }

            file.Delete();
        }

        /// <summary>
        /// Posts the work to the UI thread because messenger handlers run on the sender's thread.
        /// It acts only for a logged-in user. A count of 0 first cancels all of this app's shown
        /// notifications; the launcher badge is then set to the count, so 3 unread gives a badge of
        /// 3.
        /// </summary>
        private void SetAppIconBadgeCounter(int count)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (_authorizationService.IsLoggedIn)
                {
                    if (count == 0)
                    {
                        var platform = GetSystemService(NotificationService) as NotificationManager;
                        platform?.CancelAll();
                    }

                    ME.Leolin.Shortcutbadger.ShortcutBadger.ApplyCount(Android.App.Application.Context,
                        count);
                }
            });
        }

        /// <summary>
        /// Marks the app inactive for the status indicator service; OnResume sets it active again.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            StatusIndicatorServive.IsAppOnActiveState = false;
        }

        /// <summary>
        /// Order of steps: reset the API base URLs, refresh connectivity, fetch token info, ask for
        /// verification if required, then do the online-only work.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            if (_onResumeProcessing == false)
            {
                StatusIndicatorServive.IsAppOnActiveState = true;
                _onResumeProcessing = true;
                // Both clients get their base URLs from the constants again on every resume, not
                // just once.
                _inboxApiClientService.BaseUrl = DALVINOR.Inbox.Mobile.Infrastructure.Constants.ApiConfiguration.BASE_URL;
                _inboxServiceMonitorApiClientService.BaseUrl = DALVINOR.Inbox.Mobile.Infrastructure.Constants.ApiConfiguration.SERVICE_MONITOR_BASE_URL;
                // Connectivity is refreshed before IsOnline is read below.
                await _internetState.InvalidateOnlineStateAsync();
                var tokenInfo = await GetTokenInfoAsync();
                await TryOpenEnabledApplicationAuthorizationAsync();
                // The version check needs both a token and connectivity. The authorization service
                // is attached to the API client before the calls that follow.
                if (tokenInfo != null && _internetState.IsOnline)
                {
                    ((InboxBaseApiSpecClientService)_inboxApiClientService).AuthorizationService = _authorizationService;
                    await _appInsightsSettingsService.SetToPreferencesAppInsightsSettingsAsync();
                    var minimumSupportedVersion = await _applicationVersionOperations.GetMinimumSupportedAppVersionAsync();
                    // The minimum supported version is broadcast to subscribers and then passed to
                    // the update dialog view model.
                    WeakReferenceMessenger.Default.Send(new AppVersionCompatabilityVerificationCompletedMessage(minimumSupportedVersion));
                    _updateDialogViewModel.SetAppSupportedFlag(minimumSupportedVersion); 
                }

                // This check uses the stored preference flag, not the authorization service, to
                // decide whether the user is logged in.
                if (_preferencesService.IsLoggedIn && _internetState.IsOnline)
                {
                    WeakReferenceMessenger.Default.Send(new RefreshOfflineNotificationsMessage());
                    try
                    {
                        // Feature popups and incidents load at the same time. If either throws,
                        // the survey is not started and the error is logged, but push registration
                        // still runs.
                        await Task.WhenAll(new List<Task>
                        {
                            _featurePopupsViewModel.FetchFeaturePopupsAsync(),
                            _statusIndicatorServive.InitializeIncidentsAsync()
                        });
                        // Fire-and-forget on the thread pool; its exceptions are not observed
                        // here.
                        _ = Task.Run(_notificationListViewModel.OpenLastSurveyAsync);
                    }
                    catch (Exception exception)
                    {
                        _logger.LogError(exception,
                            $"Error while initializing incidents to acknowledge in Android Main Activity.");
                    }

                    await _pushNotificationRegistrationService.RegisterDeviceForPushNotifications();
                }

                // Runs on every processed resume, online or not. The re-entry flag is cleared only
                // after it.
                _pushNotificationSettingsService.RequestPushNotificationsPremission();
                _onResumeProcessing = false;
            }
        }

        /// <summary>
        /// The view model decides whether this resume needs verification again.
        /// </summary>
        private async Task TryOpenEnabledApplicationAuthorizationAsync()
        {
            if (_applicationAuthorizationViewModel.IsAuthorizationRequired())
            {
                await OpenEnabledApplicationAuthorizationAsync();
            }
        }

        /// <summary>
        /// Biometry takes precedence over PIN. The PIN branch is skipped while a PIN popup is
        /// already open, and the finally clears the flag even if the popup throws.
        /// </summary>
        private async Task OpenEnabledApplicationAuthorizationAsync()
        {
            if (_authorizationService.IsLoggedIn)
            {
                if (_applicationAuthorizationViewModel.IsBiometryEnabled())
                {
                    await OpenBiometryAsync();
                }
                else if (_applicationAuthorizationViewModel.IsPinCodeEnabled() == true &&
                         _isPinCodeCheckPopupShowing == false)
                {
                    try
                    {
                        _isPinCodeCheckPopupShowing = true;
                        await OpenPinCodeModalAsync();
                    }
                    finally
                    {
                        _isPinCodeCheckPopupShowing = false;
                    }
                }
            }
        }

        /// <summary>
        /// Logs any exception and returns null in its place, so callers treat a failure the same as
        /// having no token.
        /// </summary>
        private async Task<AccessTokenInfo> GetTokenInfoAsync()
        {
            AccessTokenInfo tokenInfo = null;
            try
            {
                tokenInfo = await _authorizationService.GetTokenInfo();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, $"Error while getting token info in Android Main Activity.");
            }

            return tokenInfo;
        }

        /// <summary>
        /// Covers the screen with the splash overlay, then prompts again after every result other
        /// than Succeeded. The overlay is removed only after a successful authentication.
        /// </summary>
        private async Task OpenBiometryAsync()
        {
            ChangeSplashLayoutVisibility(true);
            var result = await _biometricAuthService?.AuthenticateAsync();
            while (result != BiometricAuthenticationResult.Succeeded)
            {
                result = await _biometricAuthService?.AuthenticateAsync();
            }

            ChangeSplashLayoutVisibility(false);
        }

        /// <summary>
        /// The overlay goes up before the popup and comes down after the popup closes.
        /// </summary>
        private async Task OpenPinCodeModalAsync()
        {
            ChangeSplashLayoutVisibility(true);
            await CommunityToolkit.Maui.Views.PopupExtensions.ShowPopupAsync(Microsoft.Maui.Controls.Application.Current.MainPage, 
                new PinCodeVerificationPopup(_mainLayoutViewModel, _applicationAuthorizationViewModel, _nativePopupService));
            ChangeSplashLayoutVisibility(false);
        }

        /// <summary>
        /// Targets the activity's content view. Each overlay change is paired with a
        /// BioSplashVisibilityMessage, so page data is hidden while the overlay is shown and
        /// visible again once it is removed.
        /// </summary>
        private void ChangeSplashLayoutVisibility(bool shouldShow)
        {
            Android.Views.ViewGroup view = FindViewById<Android.Views.ViewGroup>(Android.Resource.Id.Content);
            if (shouldShow)
            {
                AddOverlayInRootView(view);
                CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, new BioSplashVisibilityMessage() { IsDataVisible = false });
            }
            else
            {
                RemoveOverlayFromRootView(view);
                CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, new BioSplashVisibilityMessage() { IsDataVisible = true });
            }
        }

        private void CreatePushNotificationChannels()
        {
            var notificationManager = GetSystemService(NotificationService) as NotificationManager;

            var audioAttributes = new Android.Media.AudioAttributes.Builder()
                .SetUsage(Android.Media.AudioUsageKind.Notification)
                .SetContentType(Android.Media.AudioContentType.Speech)
                .Build();
            foreach (var sound in NotificationSoundHelper.GetSoundsChannelsDictionary())
            {
                _channelId = sound.Key;
                _channelName = $"{_channelId}_name";
                _pathToPushSound = $"android.resource://{ApplicationContext!.PackageName}/{sound.Value}";

                _soundUri = Android.Net.Uri.Parse(_pathToPushSound);

                var channel = new Android.App.NotificationChannel(_channelId, _channelName, Android.App.NotificationImportance.High);

                channel.SetSound(_soundUri, audioAttributes);

                channel.EnableVibration(true);

                notificationManager?.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// The layout is created only once. It is added as the last child of root, so it draws
        /// above the existing content.
        /// </summary>
        private void AddOverlayInRootView(Android.Views.ViewGroup root)
        {
            if (_backGround == null)
            {
                _backGround = new Android.Widget.LinearLayout(this);
                _backGround.SetBackgroundResource(Resource.Drawable.splash);
                _backGround.Enabled = false;
                _backGround.Clickable = false;
            }

            if (!_isOverlayAdded)
            {
                root.AddView(_backGround);
                _isOverlayAdded = true;
            }
        }

        /// <summary>
        /// Searches the children for the overlay instead of tracking its index. After removal the
        /// flag is false, so the next AddOverlayInRootView attaches it again.
        /// </summary>
        private void RemoveOverlayFromRootView(Android.Views.ViewGroup root)
        {
            for (int i = 0; i < root.ChildCount; i++)
            {
                if (root.GetChildAt(i) == _backGround)
                {
                    root.RemoveView(_backGround);
                    _isOverlayAdded = false;
                }
            }
        }

        
        /// <summary>
        /// Forwards the result to MAUI Essentials first so its own permission requests complete. If
        /// the first result is Denied, it logs and returns before calling base. Otherwise it reads
        /// the real permission state, requests a token, and records the grant that the Android 13
        /// request logic reads later. An empty result array also takes this second path.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (grantResults.Any() && grantResults[0] == Android.Content.PM.Permission.Denied)
            {
                _logger.LogWarning("Push notifications were denied", "OnRequestPermissionsResult");
                return;
            }

            DetectPushNotificationPermission();
            GetFirebaseToken();
            _preferencesService.SetToDefault("isPushNotificationGranted", true);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        
        /// <summary>
        /// Passes activity results to MSAL so an interactive sign-in started from this activity can
        /// complete.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent? data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Microsoft.Identity.Client.AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(
                requestCode,
                resultCode, data);

        }
        
        

        /// <summary>
        /// Firebase success callback for GetToken; the token's string form is stored on the device
        /// installation service.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            _deviceInstallationService.Token = result.ToString()!;
        }

        /// <summary>
        /// With SingleTop, a notification tap while the activity is on top arrives here instead of
        /// in OnCreate.
        /// </summary>
        protected override void OnNewIntent(Android.Content.Intent? intent)
        {
            base.OnNewIntent(intent);
            ProcessNotificationActions(intent);
        }

        /// <summary>
        /// Before Android 13, notifications need no runtime permission and are marked allowed at
        /// once. From Android 13 on, it keeps requesting until a grant is recorded. Once a grant is
        /// recorded but isPushNotificationFlowCompleted is still unset, it requests again and
        /// fetches the token directly.
        /// </summary>
        private void RequestPushNotificationsPermissionForAndroid13AndAbove()
        {
            // Android 13+ requires a request for push notifications. Otherwise they will not be displayed:
            // https://developer.android.com/develop/ui/views/notifications/notification-permission
            if ((int)Android.OS.Build.VERSION.SdkInt < (int)Android.OS.BuildVersionCodes.Tiramisu)
            {
                _deviceInstallationService.IsPushNotificationAllowed = true;
                return;
            }
            
            // Both flags are read from default preferences; OnRequestPermissionsResult writes
            // isPushNotificationGranted.
            var isPushNotificationGranted = _preferencesService.GetFromDefault<bool>("isPushNotificationGranted", false);
            var isPushNotificationFlowCompleted= 
                _preferencesService.GetFromDefault<bool>("isPushNotificationFlowCompleted", false);
            if (!isPushNotificationGranted)
            {
                RequestPermissionForPushNotification();

            }
            
            if (isPushNotificationGranted && !isPushNotificationFlowCompleted)
            {
                RequestPermissionForPushNotification();
                FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
            }
        }

        /// <summary>
        /// A request for a permission already granted returns a granted result without showing a
        /// dialog.
        /// </summary>
        private void RequestPermissionForPushNotification()
        {
            string[] permissions = { "android.permission.POST_NOTIFICATIONS" };
            const int requestCode = PUSH_NOTIFICATIONS_REQUEST_CODE;
            this.RequestPermissions(permissions, requestCode);
        }

        /// <summary>
        /// Sets the allowed flag from the current permission state, not from the stored preference.
        /// </summary>
        private void DetectPushNotificationPermission()
        {
            _deviceInstallationService.IsPushNotificationAllowed =
                this.CheckSelfPermission(Android.Manifest.Permission.PostNotifications) ==
                Android.Content.PM.Permission.Granted;
        }
        
        /// <summary>
        /// Asks Firebase for a token only when notifications are supported and allowed; the token
        /// arrives later in OnSuccess.
        /// </summary>
        private void GetFirebaseToken()
        {
            if (_deviceInstallationService.IsNotificationsSupported 
                && _deviceInstallationService.IsPushNotificationAllowed)
            {
                FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
            }
        }

        /// <summary>
        /// Both extras must be present and non-empty. The navigation flag is set before the action
        /// is triggered. Any exception, including one from a null intent, is logged as a warning.
        /// </summary>
        private async void ProcessNotificationActions(Android.Content.Intent? intent)
        {
            try
            {
                if (intent.HasExtra("action") && intent.HasExtra("notificationId"))
                {
                    var action = intent.GetStringExtra("action");
                    var notificationId = intent.GetStringExtra("notificationId");
                    if (string.IsNullOrEmpty(action) || string.IsNullOrEmpty(notificationId))
                    {
                        return;
                    }
                    _mainLayoutViewModel.NavigateToPushDetails = true;
                    await _pushNotificationActionService.TriggerActionAsync(new PushDetails()
                    {
                        PushAction = action,
                        NotificationId = notificationId
                    });
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e,
                    "Error processing notification action.", nameof(ProcessNotificationActions));
            }
        }

        /// <summary>
        /// Every back key event, down or up, is consumed. Only the down event calls
        /// HandleBackButtonClick, so one press gives one call; other keys go to the base.
        /// </summary>
        public override bool DispatchKeyEvent(Android.Views.KeyEvent? e)
        {
            // Swallow the ActionDown event for the back button to prevent the unhandled back buttoin EventHandler from firing.
            // Ideally the ActionUp event would be sufficient, but for some reason ActionUp events are firing too late.
            if (e.KeyCode == Android.Views.Keycode.Back)
            {
                if (_handlingBackButtonPressed)
                {
                    return true; // Swallow the ActionDown event for the back button
                }

                _handlingBackButtonPressed = true;
                if (e.Action == Android.Views.KeyEventActions.Down)
                {
                    _dispatchKeyEventService.HandleBackButtonClick();
                }

                _handlingBackButtonPressed = false;
                return true; // Swallow the ActionUp event for the back button
            }
            return base.DispatchKeyEvent(e);
        }

        /// <summary>
        /// Each non-null touch event is published through the messenger before normal dispatch, so
        /// subscribers see it even when a view consumes it.
        /// </summary>
        public override bool DispatchTouchEvent(Android.Views.MotionEvent? ev)
        {
            if (ev != null)
            {
                CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default, ev);
            }

            return base.DispatchTouchEvent(ev);
        }
    }
}
