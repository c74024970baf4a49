/*
 * Asks the API client's PermittedToReadPilotsDataAsync whether the current user may open the admin
 * area, and turns an ApiException into a logged error and a false result, so a failed check reads
 * as no access.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Permissions;

public class PermissionsService : IPermissionsService
{
    private readonly InboxApiSpecClientService _apiService;

    private readonly ILogger _logger;

    public PermissionsService(InboxApiSpecClientService apiService,ILogger logger)
    {
        _apiService = apiService;
        _logger = logger;
    }


    public async Task<bool> IsCurrentlyLoggedInUserCanOpenSentinelAdminAsync()
    {

        try {
            return await _apiService.PermittedToReadPilotsDataAsync("1.0");
        }
        catch (ApiException ex) {
            _logger.LogError(ex, "Error while checking if logged in user is admin", nameof(IsCurrentlyLoggedInUserCanOpenSentinelAdminAsync));
            // Only ApiException is caught here; any other exception type reaches the caller.
            return false;
        }
    }
}
