/*
 * Shared base for the HTTP repositories. It takes one client from the provider on first use and
 * reuses it. It builds request messages that carry a bearer token when the device is online and a
 * token is available. When authentication cannot happen, a warning is logged and the message is
 * still returned without an Authorization header, so the caller goes on to send an unauthenticated
 * request. Subclasses then set the method, URI and content on the returned message.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using System.Net.Http.Headers;
using System.Text;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories
{
    public abstract class RemoteRepositoryBase
    {
        /// <summary>
        /// Cached per repository instance on the first GetHttpClient call.
        /// </summary>
        private HttpClient? _client;

        private readonly IAuthorizationService _authorizationService;
        private readonly IInternetStateProvider _internetStateProvider;
        private readonly IPapyrusHttpClientProvider _papyrusHttpClientProvider;


        protected readonly IConfigurationManager _configurationManager;

        protected readonly ILogger _logger;

        public RemoteRepositoryBase(
             IAuthorizationService authorizationService,
             IInternetStateProvider internetStateProvider,
             IConfigurationManager configurationManager,
             IPapyrusHttpClientProvider papyrusHttpClientProvider,
             ILogger logger)
        {
            _authorizationService = authorizationService;
            _internetStateProvider = internetStateProvider;
            _configurationManager = configurationManager;
            _papyrusHttpClientProvider = papyrusHttpClientProvider;
            _logger = logger;
        }

        protected HttpClient GetHttpClient()
        {
            // The provider is asked once per repository instance; later calls return the cached
            // client.
            if (_client is null)
            {
                _client = _papyrusHttpClientProvider.GetHttpClientInstance();
            }
            return _client;
        }

        protected async Task<HttpRequestMessage> CreateHttpRequestMessageAsync(CancellationToken cancellationToken)
        {
            var httpRequestMessage = new HttpRequestMessage();

            // Awaited before IsOnline is read, so the check below sees whatever state this call
            // leaves.
            await _internetStateProvider.InvalidateOnlineStateAsync();

            if (_authorizationService is not null && _internetStateProvider.IsOnline)
            {
                var authenticationResult = await _authorizationService.GetTokenInfo();

                // Cancellation is checked only after the token fetch, so a cancelled caller still
                // waits for GetTokenInfo and then gets OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();

                // A null result or a blank token leaves the message without an Authorization
                // header and logs a warning.
                if (authenticationResult is not null && !String.IsNullOrWhiteSpace(authenticationResult?.AccessToken))
                {
                    httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationResult.AccessToken);
                }
                else
                {
                    var sb = new StringBuilder("Unable to authenticate a request.");

                    var obj = authenticationResult is null ? "null" : "not null";
                    sb.Append($"authenticationResult is {obj}");

                    if (obj is not null)
                    {
                        sb.Append($"authenticationResult.AccessToken = {authenticationResult?.AccessToken}");
                    }

                    _logger.LogWarning(sb.ToString(), nameof(CreateHttpRequestMessageAsync));
                }

            }
            else
            {
                // Reached when offline or when no authorization service is present; no token is
                // requested at all.
                var sb = new StringBuilder("Unable to authenticate a request.");
                var authObj = _authorizationService is null ? "null" : "not null";
                var networkObj = _internetStateProvider.IsOnline ? "connected" : "not connected";

                sb.Append($"_authorizationService is {authObj}, Internet is {networkObj}");
                _logger.LogWarning(sb.ToString(), nameof(CreateHttpRequestMessageAsync));
            }

            // Returned in every branch; only the successful token case adds the Authorization
            // header.
            return httpRequestMessage;
        }
    }
}
