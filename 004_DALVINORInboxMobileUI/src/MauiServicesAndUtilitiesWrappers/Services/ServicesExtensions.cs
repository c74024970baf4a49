using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Services;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.Messaging;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications.NotificationFiltering;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.Permissions;
using DALVINOR.Inbox.Mobile.Infrastructure.ReleaseNotes;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.UI.CrossAppMessageHandlers;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig;
using DALVINOR.Inbox.Mobile.UI.Extensions.FeedbackMetaData;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interceptors;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.FeaturePopups;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services.SabreDecRes;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.AppVersionWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.UI.Repositories;
using DALVINOR.Inbox.Mobile.UI.Services;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Net.Http.Headers;
using IConnectivity = Plugin.Connectivity.Abstractions.IConnectivity;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

/// <summary>
/// Registers the app's services with the MAUI container and builds the HTTP clients used by the API
/// client services.
/// </summary>
public static class ServicesExtensions
{
    /// <summary>
    /// Singletons live for the app's lifetime. Scoped services get one instance per scope. Returns
    /// the same builder so calls can be chained.
    /// </summary>
    public static MauiAppBuilder ConfigureServices(this MauiAppBuilder builder)
    {
#if DEBUG
        builder.Services.AddBlazorWebViewDeveloperTools();
#endif
        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddMudServices();
        builder.Services.AddSingleton<IComponentsCommunicationService, ComponentsCommunicationService>();
        builder.Services.AddSingleton<IConfigurationManager, ConfigurationManager>();
        builder.Services.AddSingleton<IPreferencesService, PreferencesService>();

        #region MSAL
        builder.Services.AddSingleton<IPcaWrapper, PcaWrapper>();
        builder.Services.AddSingleton<IAuthorizationService, AuthorizationService>();
        builder.Services.AddSingleton<IUserInfoService, UserInfoService>();
        #endregion

        // Inbox API Client
        builder.Services.AddSingleton<InboxApiSpecClientService>(apiClient =>
        {
            return new InboxApiSpecClientService(ApiConfiguration.BASE_URL, GetHttpClient());
        });

        // ServiceMonitor API Client
        builder.Services.AddSingleton<InboxServiceMonitorApiClientService>(apiClient =>
        {
            return new InboxServiceMonitorApiClientService(ApiConfiguration.SERVICE_MONITOR_BASE_URL, GetHttpClient());
        });

        builder.Services.AddSingleton<INotificationsSelectionService, NotificationsSelectionService>();
        builder.Services.AddSingleton<IDataSyncClient, DataSyncClient>();
        builder.Services.AddSingleton<IDataSyncInitializer, DataSyncInitializer>();
        builder.Services.AddSingleton<IPushNotificationRegistrationService, PushNotificationRegistrationService>();
        builder.Services.AddScoped<IPushNotificationActionService, PushNotificationActionService>();
        builder.Services.AddSingleton<IConnectivity, ConnectivityImplementation>();
        builder.Services.AddSingleton<IInternetStateProvider, InternetStateProvider>();
        // The Plugin.Connectivity IConnectivity uses the alias above. This one is the MAUI type,
        // registered as the existing Connectivity.Current instance rather than created by the
        // container.
        builder.Services.AddSingleton<Microsoft.Maui.Networking.IConnectivity>(Microsoft.Maui.Networking.Connectivity.Current);
        builder.Services.AddSingleton<IApplicationLifeCycleState, ApplicationLifeCycleState>();
        builder.Services.AddSingleton<INotificationsFilteringService, NotificationsFilteringService>();
        builder.Services.AddSingleton<IUserProfileService, UserProfileService>();
        builder.Services.AddSingleton<IUserAccountService, UserAccountService>();
        builder.Services.AddSingleton<IUserApplicationsService, UserApplicationsService>();
        // Both interceptors are registered under IInterceptor. Resolving IEnumerable<IInterceptor>
        // yields them in this order, while resolving a single IInterceptor yields only the last
        // one registered.
        builder.Services.AddScoped<IInterceptor, AuthInterceptor>();
        builder.Services.AddScoped<IInterceptor, NavigationInterceptor>();
        builder.Services.AddSingleton<IBiometricAuthenticationService, BiometricAuthenticationService>();
        builder.Services.AddSingleton<INativeSnackbarService, NativeSnackbarService>();
        builder.Services.AddScoped<IApplicationVersionOperations, ApplicationVersionOperations>();
        builder.Services.AddSingleton<IHttpClientFactory, HttpClientFactory>();
        builder.Services.AddSingleton<IWebsiteExternalLinksPagesFactory, WebsiteExternalLinksPagesFactory>();
        builder.Services.AddSingleton<IMainPageNavigationWrapper, MainPageNavigationWrapper>();
        builder.Services.AddSingleton<IAppVersionWrapper, AppVersionWrapper>();
        builder.Services.AddSingleton<IReleaseNotesService, ReleaseNotesService>();
        builder.Services.AddSingleton<IWeakReferenceMessengerWrapper, WeakReferenceMessengerWrapper>();
        builder.Services.AddSingleton<IFileDownloaderService, FileDownloaderService>();
        builder.Services.AddSingleton<IFileSaverService, FileSaverService>();
        // Registers the CommunityToolkit default file saver instance for FileSaverService to
        // depend on.
        builder.Services.AddSingleton<CommunityToolkit.Maui.Storage.IFileSaver>(CommunityToolkit.Maui.Storage.FileSaver.Default);
        builder.Services.AddSingleton<IFileWrapper, FileWrapper>();
        builder.Services.AddSingleton<INotificationsService, InboxApiNotificationsService>();
        builder.Services.AddSingleton<IPermissionsService, PermissionsService>();
        builder.Services.AddSingleton<IFeedbackMetaDataWrapper, FeedbackMetaDataWrapper>();
        builder.Services.AddSingleton<IInfoMessagingService, InfoMessagingService>();
        builder.Services.AddSingleton<INativePopupService, NativePopupService>();
        // NativePopupService is registered twice, once for each interface. Each registration
        // creates its own singleton, so state held by one instance is not visible through the
        // other interface.
        builder.Services.AddSingleton<IFeaturePopupsService, NativePopupService>();
        builder.Services.AddSingleton<IContactListService, ContactListService>();
        builder.Services.AddSingleton<IContactListPageService, ContactListPageService>();
        builder.Services.AddSingleton<ContactItemRepository>();
        builder.Services.AddSingleton<HotlineRepository>();
        builder.Services.AddSingleton<LoggingHandler>();
        builder.Services.AddSingleton<ISessionInfoProvider, SessionInfoProvider>();
        builder.Services.AddSingleton<IJsContextService, JsContextService>();
        builder.Services.AddSingleton<IPopupWrapper, PopupWrapper>();
        builder.Services.AddSingleton<TelemetryInitializer>();
        builder.Services.AddSingleton<IStatusBarService, StatusBarService>();
        builder.Services.AddSingleton<ITokenService, TokenService>();
        builder.Services.AddSingleton<ISynchronizationService, SynchronizationService>();
        builder.Services.AddSingleton<IPushNotificationSettingsService, PushNotificationSettingsService>();
        builder.Services.AddSingleton<IPushNotificationLogService, PushNotificationLogService>();

        // The Papyrus client gets its own HttpClient with the same logging handler and 20-second
        // timeout as the API clients.
        builder.Services.AddSingleton<IPapyrusHttpClientProvider>(x =>
        {
            return new PapyrusHttpClientProvider(GetHttpClient());
        });
        builder.Services.AddSingleton<SecureStorageHelper>();
        builder.Services.AddSingleton<Infrastructure.Incidents.IIncidentsService, Infrastructure.Incidents.IncidentsService>();
        builder.Services.AddSingleton<IControlsService, ControlsService>();
        builder.Services.AddSingleton<Infrastructure.AppInsightsSettings.IAppInsightsSettingsService, Infrastructure.AppInsightsSettings.AppInsightsSettingsService>();
        builder.Services.AddSingleton<IMAUIDevice, MAUIDeviceWrapper>();
        builder.Services.AddScoped<INotificationsBulkOperationsService, NotificationsBulkOperationsService>();
        builder.Services.AddSingleton<ISabreDecResService, SabreDecResService>();
        // A singleton factory receives the root provider, which the handler factory keeps for
        // later resolution.
        builder.Services.AddSingleton<ICrossAppMessageHandlerFactory, CrossAppMessageHandlerFactory>(sp => new CrossAppMessageHandlerFactory(sp));
        builder.Services.AddSingleton<IStatusIndicatorServive, StatusIndicatorServive>();
        builder.Services.AddSingleton<Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration>(sp =>
        {
            var configuration = Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault();
            // TelemetryInitializer must stay registered (see above) so it is resolved here and
            // attached to every telemetry item.
            var telemetryInitializer = sp.GetService<TelemetryInitializer>();
            configuration.TelemetryInitializers.Add(telemetryInitializer);
            // The dependency-tracking module is initialized against this configuration, so
            // outgoing HTTP calls are recorded as dependency telemetry.
            new Microsoft.ApplicationInsights.DependencyCollector.DependencyTrackingTelemetryModule()
            .Initialize(configuration);

            return configuration;
        });
        // The client is built from the singleton configuration, so it shares the initializer and
        // dependency tracking configured above.
        builder.Services.AddSingleton(sp => new Microsoft.ApplicationInsights.TelemetryClient(sp.GetService<Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration>()));
        builder.Services.AddScoped<IFeaturePopupsActionsService, FeaturePopupsActionsService>();
        builder.ConfigureFeaturePopupsActions();

        // GetLogger returns log4net.ILog, so this single instance is registered under that type.
        // Both the Logger factory and GetHttpClient resolve it by that type.
        builder.Services.AddSingleton(log4net.LogManager.GetLogger(typeof(Logger)));
        // The Logger is scoped, so each scope builds a new Logger with a fresh device and app info
        // snapshot. The API client is assigned through a property after construction instead of
        // through the constructor.
        builder.Services.AddScoped<ILogger>(sp =>
        {
            var deviceAndAppInfo = new Infrastructure.DeviceAndAppInfo.DeviceAndAppInfo
            {
                AppVersion = AppInfo.VersionString,
                DeviceModel = Microsoft.Maui.Devices.DeviceInfo.Model,
                OsVersion = Microsoft.Maui.Devices.DeviceInfo.VersionString
            };

            // Resolving the API client here triggers GetHttpClient on first use. That client's
            // LoggingHandler takes the log4net logger and telemetry client, not this Logger.
            var apiClient = sp.GetService<InboxApiSpecClientService>();
            var internetState = sp.GetService<IInternetStateProvider>();
            var telemetryClient = sp.GetService<Microsoft.ApplicationInsights.TelemetryClient>();
            var preferencesService = sp.GetService<IPreferencesService>();
            var log4netLogger = sp.GetService<log4net.ILog>();
            return new Logger(internetState, deviceAndAppInfo, telemetryClient, preferencesService, log4netLogger)
            {
                InboxApiSpecClientService = apiClient
            };
        });

        builder.Services.AddScoped<IFileLoggerConfigurationService, FileLoggerConfigurationService>();
        builder.Services.AddSingleton<IDispatchKeyEventService, DispatchKeyEventService>();

        // Consumers of the interface get the validation wrapper, while the Logger factory resolves
        // the concrete InboxApiSpecClientService directly.
        builder.Services.AddSingleton<Infrastructure.IInboxApiSpecClientService, Infrastructure.ApiClientCustomization.InboxApiClientValidationWrapper>();

        builder.Services.AddSingleton<Infrastructure.ServiceMonitor.IInboxServiceMonitorApiClientService, Infrastructure.ApiClientCustomization.InboxServiceMonitorApiClientWrapper>();

        builder.Services.AddSingleton<IAppSettingsHelper, AppSettingsHelper>();
        builder.Services.AddSingleton<IDeviceInstallationService, AndroidDeviceInstallationService>();
        builder.Services.AddSingleton<INativeHttpMessageHandlerFactory, NativeHttpMessageHandlerFactory_Android>();
        builder.Services.AddSingleton<ICookieManagerService, CookieManagerService>();
        builder.Services.AddSingleton<IWebViewNavigationService, WebViewNavigationService>();
        builder.Services.AddSingleton<IUserConfigurationService, Infrastructure.AppConfiguration.UserConfigurationService>();
        builder.Services.AddSingleton<IApplicationThemeManager, ApplicationThemeManager>();
        builder.Services.AddSingleton<ICleanupService, CleanupService>();
        builder.Services.AddSingleton<IFeedbackService, FeedbackService>();

        return builder;
    }

    /// <summary>
    /// Builds a new HttpClient on every call, so each API client gets its own handler chain. It
    /// reads its dependencies from the running app's root provider rather than a factory's
    /// provider, so it only works once the container exists. It is called only from factory
    /// delegates, which run when the client is first resolved, not while services are being
    /// registered.
    /// </summary>
    private static HttpClient GetHttpClient()
    {
        HttpClientHandler nativeHandler = new();
        IInfoMessagingService infoMessagingService = null;
        IInternetStateProvider internetStateProvider = null;
        Microsoft.ApplicationInsights.TelemetryClient telemetryClient = null;
        IPreferencesService preferencesService = null;
        log4net.ILog log4NetLogger = null;

        // GetService returns null for any type that is not registered. All five types resolved
        // here are registered in ConfigureServices.
        infoMessagingService = (IInfoMessagingService)MauiApplication.Current.Services.GetService(typeof(IInfoMessagingService));
        telemetryClient = (Microsoft.ApplicationInsights.TelemetryClient)MauiApplication.Current.Services.GetService(typeof(Microsoft.ApplicationInsights.TelemetryClient));
        internetStateProvider = (IInternetStateProvider)MauiApplication.Current.Services.GetService(typeof(IInternetStateProvider));
        preferencesService = (IPreferencesService)MauiApplication.Current.Services.GetService(typeof(IPreferencesService));
        log4NetLogger = (log4net.ILog)MauiApplication.Current.Services.GetService(typeof(log4net.ILog));

        // LoggingHandler wraps the plain HttpClientHandler, so every request and response passes
        // through it before reaching the network.
        var loggingHandler = new LoggingHandler(nativeHandler, telemetryClient, internetStateProvider, preferencesService, log4NetLogger)
        {
            InfoMessagingService = infoMessagingService
        };

        HttpClient httpClient = new(loggingHandler);

        // Any request that takes longer than 20 seconds is cancelled and surfaces as a
        // TaskCanceledException.
        httpClient.Timeout = TimeSpan.FromSeconds(20.0);

        return httpClient;
    }
}
