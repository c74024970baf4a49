/*
 * Reports to the inbox API that a push notification reached this device. It first needs a
 * non-blank access token and an online connection; without either it returns without logging. It
 * then points the API client at the configured base URL and resolves the installation id, using
 * preferences as a fallback. Finally it posts a log entry carrying the device model and the UTC
 * receive time. An empty notification id is recorded as a custom telemetry event instead of being
 * posted. Every exception is caught and logged, so callers never see a failure.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class PushNotificationLogService : IPushNotificationLogService
    {
        private readonly IInternetStateProvider _internetStateProvider;
        private readonly IInboxApiSpecClientService _inboxApiSpecClientService;
        public readonly IAuthorizationService _authorizationService;
        private readonly ILogger _logger;
        private readonly IDeviceInstallationService _deviceInstallationService;
        private readonly IPreferencesService _preferencesService;

        public PushNotificationLogService(IInternetStateProvider internetStateProvider, IInboxApiSpecClientService inboxApiSpecClientService, IAuthorizationService authorizationService, ILogger logger, IDeviceInstallationService deviceInstallationService, IPreferencesService preferencesService)
        {
            _internetStateProvider = internetStateProvider;
            _inboxApiSpecClientService = inboxApiSpecClientService;
            _authorizationService = authorizationService;
            _logger = logger;
            _deviceInstallationService = deviceInstallationService;
            _preferencesService = preferencesService;
        }

        public async Task UpdateLogReceivePushNotificationAsync(string notificationId)
        {
            try
            {
                AccessTokenInfo tokenResult = await _authorizationService.GetTokenInfo();
                // A null result and a blank token both end here quietly, with no log entry.
                if (tokenResult is null || string.IsNullOrWhiteSpace(tokenResult?.AccessToken))
                {
                    return;
                }

                if (!_internetStateProvider.IsOnline)
                {
                    return;
                }

                // The `as` cast gives null if the client is not an
                // InboxApiClientValidationWrapper. Assigning BaseUrl would then throw, and the
                // catch below logs it.
                if (ApiConfiguration.BASE_URL != null)
                {
                    (_inboxApiSpecClientService as InboxApiClientValidationWrapper).BaseUrl = ApiConfiguration.BASE_URL;
                }
                else
                {
                    _logger.LogInformation("ApiConfiguration.BASE_URL is null or empty.", nameof(UpdateLogReceivePushNotificationAsync));
                }

                var installationId = _deviceInstallationService.GetDeviceId();


                // The key must match exactly wherever else this preference is read or written.
                var installationIdFromPreferecnes = _preferencesService.Get("instalationID", string.Empty);

                // The device id is cached only while the preference is empty. A later, different
                // device id never overwrites the stored one.
                if (installationId != null && string.IsNullOrEmpty(installationIdFromPreferecnes))
                {
                    _preferencesService.SetToDefault("instalationID", installationId);
                }

                // Fallback when the device service returns null: for example, if the preference
                // holds "abc", "abc" is sent. If both are missing, installationId stays null.
                if (installationId == null && !string.IsNullOrEmpty(installationIdFromPreferecnes))
                {
                    installationId = installationIdFromPreferecnes;
                }

                string deviceModel = _logger.GetDeviceModel();
                // Captured once, so the telemetry event and the DTO would carry the same instant.
                DateTimeOffset receiveTime = DateTimeOffset.UtcNow;

                // This check runs after the id caching above, so the preference can still be
                // written even when nothing is posted.
                if (string.IsNullOrEmpty(notificationId))
                {
                    _logger.LogCustomEventToAppInsights("NotificationID is empty.Push cannot be tracked.", new Dictionary<string, string> {
                    { "DeviceModel", deviceModel },
                    { "InstallationId", installationId },
                    { "NotificationId", notificationId },
                    { "WhenReceivedOnDevice", receiveTime.ToString() }
                });
                    return;
                }
                
                var request = new PushNotificationLogEntryDto()
                {
                    DeviceModel = deviceModel,
                    InstallationId = installationId,
                    NotificationId = notificationId,
                    WhenReceivedOnDevice = receiveTime
                };

                // "1.0" is passed as the API version argument. Any failure from this call lands in
                // the catch below.
                await _inboxApiSpecClientService.PushNotificationLogAsync("1.0", request);

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while update log when push notification received on device", nameof(UpdateLogReceivePushNotificationAsync));
            }
        }
    }
}
