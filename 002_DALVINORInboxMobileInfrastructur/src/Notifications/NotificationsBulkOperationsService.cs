/*
 * Sends a bulk notification update to the inbox API with version "1.0". Any exception is logged
 * and swallowed, so the returned task completes normally even when the update failed, and callers
 * cannot tell success from failure.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using System;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications
{
    public class NotificationsBulkOperationsService : INotificationsBulkOperationsService
    {
        private readonly ILogger _logger;
        private readonly IInboxApiSpecClientService _inboxApiSpecClientService;

        public NotificationsBulkOperationsService(IInboxApiSpecClientService inboxApiSpecClientService,
            ILogger logger)
        {
            _logger = logger;
            _inboxApiSpecClientService = inboxApiSpecClientService;
        }

        public async Task BulkUpdateAsync(NotificationsBulkOperationParams parameters)
        {
            try
            {
                // The parameters go to the API client unchanged; they are neither checked nor
                // altered here.
                await _inboxApiSpecClientService.BulkUpdateAsync("1.0", parameters);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error executing bulk update operations", nameof(BulkUpdateAsync));
            }
        }
    }
}
