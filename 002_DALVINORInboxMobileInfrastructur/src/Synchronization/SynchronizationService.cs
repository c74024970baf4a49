using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;

/// <summary>
/// Asks the API to send the user's other devices a silent push with the action, so they
/// synchronize too. This device is named by its installation id; failures are logged.
/// </summary>
public class SynchronizationService : ISynchronizationService
{
    private readonly IInboxApiSpecClientService _inboxApiSpecClientService;
    private readonly IDeviceInstallationService _deviceInstallationService;
    private readonly ILogger _logger;

    public SynchronizationService(IInboxApiSpecClientService inboxApiSpecClientService, IDeviceInstallationService deviceInstallationService, ILogger logger)
    {
        _inboxApiSpecClientService = inboxApiSpecClientService;
        _deviceInstallationService = deviceInstallationService;
        _logger = logger;
    }

    public async Task InformToSynchronizeAsync(PushNotificationAction notificationAction)
    {
        try
        {
            await _inboxApiSpecClientService.SynchronizationAsync(ApiConfiguration.API_VERSION, _deviceInstallationService.GetDeviceId(),
                new SynchronizationRequestDto { Action = notificationAction });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error asking other devices to synchronize ({notificationAction})", nameof(InformToSynchronizeAsync));
        }
    }
}
