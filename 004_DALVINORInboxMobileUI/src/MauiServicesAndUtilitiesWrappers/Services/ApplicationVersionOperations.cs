/*
 * Asks the backend whether the running app version is still supported, and opens the app's store
 * listing. IsApplicationVersionSupported is a preference-backed flag, and the check returns it
 * unchanged whenever it cannot or need not reach the server. With a token and a connection, the
 * check points the API client at the configured base URL and queries support for the current
 * version string. It then logs a telemetry event, stores the forced-update date and returns the
 * server's verdict. Any exception is logged and reported as supported.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using Microsoft.Maui.ApplicationModel;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class ApplicationVersionOperations : IApplicationVersionOperations
    {
        private readonly IPreferencesService _preferencesService;
        private readonly IInternetStateProvider _internetStateProvider;
        private readonly IInboxApiSpecClientService _inboxApiSpecClientService;
        public readonly IAuthorizationService _authorizationService;
        private readonly ILogger _logger;

        /// <summary>
        /// Backed by the "isAppSupported" key in the preferences service, with true passed as the
        /// default.
        /// </summary>
        public bool IsApplicationVersionSupported
        {
            get => _preferencesService.GetFromDefault("isAppSupported", true);
            set => _preferencesService.SetToDefault("isAppSupported", value);
        }

        public ApplicationVersionOperations(IPreferencesService preferencesService,
            IInternetStateProvider internetStateProvider,
            IInboxApiSpecClientService inboxApiSpecClientService,
            IAuthorizationService authorizationService,
            ILogger logger)
        {
            _preferencesService = preferencesService;
            _internetStateProvider = internetStateProvider;
            _inboxApiSpecClientService = inboxApiSpecClientService;
            _authorizationService = authorizationService;
            _logger = logger;
        }

        public async Task<bool> GetMinimumSupportedAppVersionAsync()
        {
            try
            {
                // Read first, so the early exits below return the last stored flag rather than a
                // fixed value.
                var isSupported = IsApplicationVersionSupported;
                var authenticationResult = await _authorizationService.GetTokenInfo();

                // With no access token the server is not queried at all.
                if (string.IsNullOrWhiteSpace(authenticationResult.AccessToken))
                    return isSupported;

                if (!_internetStateProvider.IsOnline)
                    return isSupported;

                // The cast requires the injected client to be an InboxApiClientValidationWrapper;
                // any other type throws InvalidCastException, which the catch turns into true.
                // When BASE_URL is null the client keeps its existing base URL and the request
                // still goes ahead.
                if (ApiConfiguration.BASE_URL is not null)
                    ((InboxApiClientValidationWrapper)_inboxApiSpecClientService).BaseUrl = ApiConfiguration.BASE_URL;
                else
                    _logger.LogInformation(message: "ApiConfiguration.BASE_URL is null or empty.", nameof(GetMinimumSupportedAppVersionAsync));

                var currentAppVersion = AppInfo.VersionString;
                // Sends the current version string together with the fixed argument "1.0".
                var supportedVersion = await _inboxApiSpecClientService.GetSupportedVersionAsync(currentAppVersion, "1.0");

                // The authentication entry is "True" only when a token exists and is not expired,
                // so it can read "False" even though the request above was sent.
                var properties = new Dictionary<string, string>
                {
                    { "Package Name", AppInfo.Current.PackageName },
                    { "Current app version", AppInfo.VersionString },
                    { "Authentication Result", (!string.IsNullOrEmpty(authenticationResult.AccessToken) && !authenticationResult.HasExpiredToken).ToString()! },
                    { "Supported Version Result", supportedVersion?.ToString() ?? "Error retrieving supported version." },
                };
                _logger.LogCustomEventToAppInsights(nameof(GetMinimumSupportedAppVersionAsync), properties);

                // A null response throws here, and the catch then returns true, so the
                // forced-update date is stored only when the server actually answered. The offset
                // is discarded by taking DateTime.
                _preferencesService.SetToDefault("forcedUpdatedDate", supportedVersion!.ForcedUpdateDate.DateTime);

                return supportedVersion!.Supported;
            }
            catch (Exception ex)
            {
                // Every failure in the block, whether token lookup, network, cast or null
                // response, ends in true rather than an unsupported result.
                _logger.LogError(ex, "Error while retrieving supported application version", nameof(GetMinimumSupportedAppVersionAsync));

                return true;
            }
        }

        /// <summary>
        /// Builds a Google Play listing URL from the package name and hands it to the system
        /// launcher.
        /// </summary>
        public async Task OpenApplicationInStore()
        {
            await Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=" + AppInfo.PackageName));
        }
    }
}
