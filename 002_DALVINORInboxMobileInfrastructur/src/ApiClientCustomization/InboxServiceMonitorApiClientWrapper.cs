/*
 * Fetches the current user's incident summary from the service monitor API, but only after
 * refreshing the online state and confirming that the authorization service returns a non-blank
 * access token. If any check fails, it logs a warning and returns an empty summary instead of
 * calling the API. The overload that takes a cancellation token skips these checks and calls
 * straight through to the inner client.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;

namespace DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;

public class InboxServiceMonitorApiClientWrapper : IInboxServiceMonitorApiClientService
{
    private IPcaWrapper _pcaWrapper;
    private IAuthorizationService _authorizationService;
    private ILogger _logger;
    private IInternetStateProvider _internetStateProvider;
    private InboxServiceMonitorApiClientService _inboxServiceMonitorApiSpecClient;

    public InboxServiceMonitorApiClientWrapper(
        IPcaWrapper pcaWrapper, 
        IAuthorizationService authorizationService,
        ILogger logger,
        IInternetStateProvider internetStateProvider, 
        InboxServiceMonitorApiClientService inboxServiceMonitorApiSpecClient)
    {
        _pcaWrapper = pcaWrapper;
        _authorizationService = authorizationService;
        _logger = logger;
        _internetStateProvider = internetStateProvider;
        _inboxServiceMonitorApiSpecClient = inboxServiceMonitorApiSpecClient;
    }

    public async Task<IncidentDtoBaseIncidentsSummary> CurrentUserAsync(string version)
    {
        // Awaited first, so that IsOnline, read on the next line, is checked after the refresh.
        await _internetStateProvider.InvalidateOnlineStateAsync();
        if (_authorizationService != null && _internetStateProvider.IsOnline)
        {
            var authenticationResult = await _authorizationService.GetTokenInfo();
            // The token is only checked for a non-blank access token here; it is not passed to the
            // inner client call.
            if (authenticationResult != null && !string.IsNullOrWhiteSpace(authenticationResult?.AccessToken))
            {
                return await _inboxServiceMonitorApiSpecClient.CurrentUserAsync(version);
            }
            else
            {
                _logger.LogWarning($"InboxServiceMonitorApiClientWrapper authenticationResult = {authenticationResult} or AccessToken = {authenticationResult?.AccessToken}", nameof(CurrentUserAsync));
                // On failure, callers get a summary with an empty ActiveIncidents list rather than
                // null, so they can iterate it without a null check.
                return GetDefaultIncidentsResponse();
            }
        }
        else
        {
            _logger.LogWarning($"InboxServiceMonitorApiClientWrapper _authorizationService = {_authorizationService} or isOnline = {_internetStateProvider.IsOnline}", nameof(CurrentUserAsync));
            return GetDefaultIncidentsResponse();
        }
    }

    /// <summary>
    /// Unlike the single-argument overload, this one does no online or token check, and any
    /// exception from the inner client reaches the caller.
    /// </summary>
    public Task<IncidentDtoBaseIncidentsSummary> CurrentUserAsync(string version, CancellationToken cancellationToken)
        => _inboxServiceMonitorApiSpecClient.CurrentUserAsync(version, cancellationToken);

    /// <summary>
    /// Builds a new instance on each call, with only ActiveIncidents set.
    /// </summary>
    private IncidentDtoBaseIncidentsSummary GetDefaultIncidentsResponse()
        => new IncidentDtoBaseIncidentsSummary() { ActiveIncidents = new List<IncidentDtoBase>()};
}
