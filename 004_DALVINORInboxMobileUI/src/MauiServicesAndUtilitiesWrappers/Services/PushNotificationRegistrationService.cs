/*
 * Registers, refreshes and deregisters this device's push installation with the inbox API, and
 * tells the API when the device comes back online. Every API call runs through one shared Polly
 * policy. That policy retries HttpRequestException and WebException every 5 seconds with no limit,
 * so a call ends only on success or on some other exception. Those other exceptions are logged by
 * each method's own try/catch. The constructor subscribes to the internet state provider's
 * DeviceBecameOnline event. Each method copies the device installation field by field into the
 * API's request type.
 */
using System.Net;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using Polly;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class PushNotificationRegistrationService : IPushNotificationRegistrationService
    {
        private readonly InboxApiSpecClientService _inboxApiSpecClientService;
        private readonly IDeviceInstallationService _deviceInstallationService;
        private readonly IInternetStateProvider _internetState;
        /// <summary>
        /// Retries never stop. If the device is offline for an hour, a call retries about 3600 / 5
        /// = 720 times, and its awaiting caller waits that whole time. The callback reads the
        /// static _logger, which the constructor has already set before any retry can run.
        /// </summary>
        private readonly Polly.Retry.AsyncRetryPolicy _retryPolicy = Policy.Handle<HttpRequestException>()
                                                              .Or<WebException>()
                                                              .WaitAndRetryForeverAsync(retry => TimeSpan.FromSeconds(5), (exception, retryCount, context) =>
                                                              {
                                                                  _logger.LogError(exception, $"Error occurred trying to register/de-register device for/from push notifications. Retry attempt: {retryCount}.", nameof(_retryPolicy));
                                                              });

        /// <summary>
        /// Static, so every instance and the retry callback share one logger: whichever instance
        /// was constructed last.
        /// </summary>
        private static ILogger _logger;

        public PushNotificationRegistrationService(InboxApiSpecClientService inboxApiSpecClientService, IDeviceInstallationService deviceInstallationService, IInternetStateProvider internetState, ILogger logger)
        {
            _inboxApiSpecClientService = inboxApiSpecClientService;
            _deviceInstallationService = deviceInstallationService;
            _internetState = internetState;
            _logger = logger;

            // Delegate removal matches on target and method. In a fresh constructor the removal
            // finds nothing, and one subscription is left. The provider then keeps this instance
            // reachable while it holds the handler.
            _internetState.DeviceBecameOnline -= _internetState_OnDeviceBecameOnline;
            _internetState.DeviceBecameOnline += _internetState_OnDeviceBecameOnline;
        }

        /// <summary>
        /// The event handler calls an async void method, so whatever raises the event does not wait
        /// for the API call.
        /// </summary>
        private void _internetState_OnDeviceBecameOnline()
        {
            DeviceBecameOnline();
        }

        public async Task DeRegisterDeviceAsync()
        {
            var deviceId = string.Empty;
            try
            {
                deviceId = _deviceInstallationService.GetDeviceId();
                // A blank id is logged, but the delete below is still attempted with it.
                if (string.IsNullOrWhiteSpace(deviceId))
                {
                    _logger.LogError("Device ID is empty.", nameof(DeRegisterDeviceAsync));
                }
                await _retryPolicy.ExecuteAsync(async () =>
                {
                    await _inboxApiSpecClientService.DeleteInstallationAsync(deviceId, "1.0");
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when unregistering device from push notifications.", nameof(DeRegisterDeviceAsync));
            }
        }

        /// <summary>
        /// When forceUserInstallationCleanUp is true, the installation is deleted and then created
        /// again. When false, only create-or-update runs.
        /// </summary>
        public async Task RegisterDeviceForPushNotifications(bool forceUserInstallationCleanUp = false)
        {
            try
            {
                // A null installation service or a null installation both log an error and skip
                // registration.
                var deviceInstallation = _deviceInstallationService?.GetDeviceInstallation();
                if (deviceInstallation == null)
                {
                    _logger.LogError("Device installation id is null. Device was not registered for push notifications.", nameof(RegisterDeviceForPushNotifications));
                    return;
                }
                // The installation is copied into the API's DeviceInstallation type, one field at
                // a time.
                var infrastructureDeviceInstallation = new DeviceInstallation() { InstallationId = deviceInstallation.InstallationId, Platform = deviceInstallation.Platform, PushChannel = deviceInstallation.PushChannel, DeviceModel = deviceInstallation.DeviceModel };
                if (forceUserInstallationCleanUp)
                {
                    // Awaited, so the delete cannot reach the server after the create below.
                    await _retryPolicy.ExecuteAsync(async () =>
                    {
                        await _inboxApiSpecClientService.DeleteInstallationAsync(infrastructureDeviceInstallation.InstallationId, "1.0");
                    });
                }
                await _retryPolicy.ExecuteAsync(async () =>
                {
                    await _inboxApiSpecClientService.CreateOrUpdateDeviceInstallationAsync("1.0", infrastructureDeviceInstallation);
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Device was not registered for push notifications", nameof(RegisterDeviceForPushNotifications));
            }
        }

        /// <summary>
        /// Re-registers without clean-up, i.e. create-or-update only.
        /// </summary>
        public async Task RefreshRegistrationAsync()
        {
            try
            {
                await RegisterDeviceForPushNotifications(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error refresh push registration", nameof(RefreshRegistrationAsync));
            }
        }

        /// <summary>
        /// async void: no exception can reach a caller, so the try/catch here is the only place
        /// failures are observed. Callers also cannot await completion.
        /// </summary>
        public async void DeviceBecameOnline()
        {
            try
            {
                var deviceInstallation = _deviceInstallationService?.GetDeviceInstallation();
                if (deviceInstallation == null)
                {
                    _logger.LogError("Device installation id is null. Device was not registered for push notifications and can't receive cached push notifications.", nameof(DeviceBecameOnline));
                    return;
                }
                // The same four fields are copied into the request that the online notification
                // endpoint expects.
                var infrastructureDeviceInstallation = new DeviceBecameOnlineRequest() { InstallationId = deviceInstallation.InstallationId, Platform = deviceInstallation.Platform, PushChannel = deviceInstallation.PushChannel, DeviceModel = deviceInstallation.DeviceModel };
                await _retryPolicy.ExecuteAsync(async () =>
                {
                    await _inboxApiSpecClientService.DeviceBecameOnlineAsync("1.0", infrastructureDeviceInstallation);
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Device was not registered for push notifications", nameof(DeviceBecameOnline));
            }
        }

    }
}
