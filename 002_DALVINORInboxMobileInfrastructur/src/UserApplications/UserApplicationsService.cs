/*
 * Fetches the user's application list from the API, stores it as JSON in preferences under
 * userApplications, and serves reads from that stored copy. A shared TaskCompletionSource makes a
 * pull that arrives during another pull, and any read, wait for the in-flight pull to finish so
 * that they see its stored result.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Infrastructure.UserApplications
{
    public class UserApplicationsService : IUserApplicationsService
    {
        private readonly ILogger _logger;
        private readonly IInboxApiSpecClientService _inboxApIClientWrappper;
        private readonly IPreferencesService _preferencesService;
        private readonly IInternetStateProvider _internetStateProvider;

        private TaskCompletionSource _pullOperationTcs;

        public UserApplicationsService(IInboxApiSpecClientService inboxApIClientWrappper, IPreferencesService preferencesService, ILogger logger, IInternetStateProvider internetStateProvider)
        {
            _inboxApIClientWrappper = inboxApIClientWrappper;
            _preferencesService = preferencesService;
            _logger = logger;
            _internetStateProvider = internetStateProvider;
        }

        public async Task PullApplicationsFromRemoteAsync()
        {
            // Unlike the logger configuration pull, the cached online state is not refreshed
            // first, and this early return sits outside the try, so an offline call leaves the
            // stored list untouched.
            if (!_internetStateProvider.IsOnline)
            {
                return;
            }

            try
            {
                if (_pullOperationTcs is not null && !_pullOperationTcs.Task.IsCompleted)
                {
                    //Another call is still in progress, wait till it finishes
                    await _pullOperationTcs.Task;
                    return;
                }

                _pullOperationTcs = new TaskCompletionSource();

                var result = await _inboxApIClientWrappper.ListAsync("1.0");

                // A null result logs an empty count and is stored as the JSON text null.
                _logger.LogInformation($"Applications pulled from API: {result?.Count}", nameof(PullApplicationsFromRemoteAsync));

                string resultJson = JsonConvert.SerializeObject(result);

                _preferencesService.SetToDefault("userApplications", resultJson);

                _pullOperationTcs.TrySetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error pulling applications from API", nameof(PullApplicationsFromRemoteAsync));
                // A failed pull faults the source, so waiting readers fall into their catch and
                // get an empty list.
                _pullOperationTcs?.TrySetException(ex);
            }
        }


        public async ValueTask<List<UserApplicationsDtoV2>> GetApplicationsFromLocalStoreAsync()
        {
            try
            {
                if (_pullOperationTcs is not null && !_pullOperationTcs.Task.IsCompleted)
                {
                    //A parallel call is in progress, wait till it finishes
                    await _pullOperationTcs.Task;
                }

                var userApplicationsJson = _preferencesService.GetFromDefault("userApplications", string.Empty);
                // A missing value (empty string) and a stored null both deserialise to null and
                // become an empty list.
                var userApplicationsObject = JsonConvert.DeserializeObject<List<UserApplicationsDtoV2>>(userApplicationsJson) ?? new List<UserApplicationsDtoV2>();

                return userApplicationsObject;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting applications", nameof(GetApplicationsFromLocalStoreAsync));
                return new List<UserApplicationsDtoV2>();
            }
        }
    }
}
