/*
 * Calls the document metadata and favorites endpoints. Each method picks the URL for the
 * configured environment and builds its request through the base class, which adds a bearer token
 * when one is available. It sends the request on the shared client. The method then either
 * deserializes the JSON body or returns whether the status was a success. Unlike the file
 * download, these requests go straight to the client, not through a queue.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Constants;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Text;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories
{
    public class RemoteMetadataRepository : RemoteRepositoryBase, IRemoteMetadataRepository
    {
        private readonly IPreferencesService _preferencesService;

        public RemoteMetadataRepository(
            IAuthorizationService authorizationService,
            IInternetStateProvider internetStateProvider,
            IConfigurationManager configurationManager,
            IPreferencesService preferencesService,
            IPapyrusHttpClientProvider papyrusHttpClientProvider,
            ILogger logger)
            : base(authorizationService, internetStateProvider, configurationManager, papyrusHttpClientProvider, logger)
        {
            _preferencesService = preferencesService;
        }

        /// <summary>
        /// Returns null when the body is the JSON literal null.
        /// </summary>
        public async Task<List<DocumentMetadataResponse>?> FetchMetadata()
        {
            var serverContext = _configurationManager.ServerContext;
            // The same four-way switch appears in each method here; only the path differs. Any
            // other environment gives null, and new Uri throws before a request is sent.
            string? url = serverContext.Current.DiscoveryEnvironment switch
            {
                EnvironmentType.Integ => Urls.OnInteg("/api/v1/Documents/get-documents-metadata"),
                EnvironmentType.QA => Urls.OnQA("/api/v1/Documents/get-documents-metadata"),
                EnvironmentType.UAT => Urls.OnUat("/api/v1/Documents/get-documents-metadata"),
                EnvironmentType.Production => Urls.OnProd("/api/v1/Documents/get-documents-metadata"),
                _ => default(string),
            };

            var client = this.GetHttpClient();
            // With CancellationToken.None, the caller cannot cancel the token fetch.
            var message = await this.CreateHttpRequestMessageAsync(CancellationToken.None);
            message.RequestUri = new Uri(url!);
            message.Method = HttpMethod.Get;

            var result = await client.SendAsync(message);

            // Buffers the whole body as a string and parses it as a JSON array of metadata
            // responses.
            return JsonConvert.DeserializeObject<List<DocumentMetadataResponse>>(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// FavoritesModel's lists are get-only, so Newtonsoft fills the lists created by their
        /// initializers; a JSON null body returns null.
        /// </summary>
        public async Task<FavoritesModel?> GetFavorites()
        {
            var serverContext = _configurationManager.ServerContext;
            string? url = serverContext.Current.DiscoveryEnvironment switch
            {
                EnvironmentType.Integ => Urls.OnInteg("/api/v1/Favorites/get-favorites"),
                EnvironmentType.QA => Urls.OnQA("/api/v1/Favorites/get-favorites"),
                EnvironmentType.UAT => Urls.OnUat("/api/v1/Favorites/get-favorites"),
                EnvironmentType.Production => Urls.OnProd("/api/v1/Favorites/get-favorites"),
                _ => default(string),
            };

            var client = this.GetHttpClient();
            var message = await this.CreateHttpRequestMessageAsync(CancellationToken.None);
            message.RequestUri = new Uri(url!);
            message.Method = HttpMethod.Get;

            var result = await client.SendAsync(message);

            return JsonConvert.DeserializeObject<FavoritesModel>(await result.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Posts the whole model, serialized with the "files" and "folders" names from its
        /// JsonProperty attributes. Returns true for any 2xx status and false otherwise, without
        /// reading the body.
        /// </summary>
        public async Task<bool> SetFavorites(FavoritesModel favorites)
        {
            var serverContext = _configurationManager.ServerContext;
            string? url = serverContext.Current.DiscoveryEnvironment switch
            {
                EnvironmentType.Integ => Urls.OnInteg("/api/v1/Favorites/add-favorites"),
                EnvironmentType.QA => Urls.OnQA("/api/v1/Favorites/add-favorites"),
                EnvironmentType.UAT => Urls.OnUat("/api/v1/Favorites/add-favorites"),
                EnvironmentType.Production => Urls.OnProd("/api/v1/Favorites/add-favorites"),
                _ => default(string),
            };

            var client = this.GetHttpClient();
            var message = await this.CreateHttpRequestMessageAsync(CancellationToken.None);
            message.RequestUri = new Uri(url!);
            message.Method = HttpMethod.Post;
            message.Content = new StringContent(JsonConvert.SerializeObject(favorites), Encoding.UTF8, "application/json-patch+json");

            var result = await client.SendAsync(message);

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the same kind of body as SetFavorites, but with the DELETE method; HttpClient
        /// accepts content on a DELETE request.
        /// </summary>
        public async Task<bool> DeleteFavorites(FavoritesModel favorites)
        {
            var serverContext = _configurationManager.ServerContext;
            string? url = serverContext.Current.DiscoveryEnvironment switch
            {
                EnvironmentType.Integ => Urls.OnInteg("/api/v1/Favorites/remove-favorites"),
                EnvironmentType.QA => Urls.OnQA("/api/v1/Favorites/remove-favorites"),
                EnvironmentType.UAT => Urls.OnUat("/api/v1/Favorites/remove-favorites"),
                EnvironmentType.Production => Urls.OnProd("/api/v1/Favorites/remove-favorites"),
                _ => default(string),
            };

            var client = this.GetHttpClient();
            var message = await this.CreateHttpRequestMessageAsync(CancellationToken.None);
            message.RequestUri = new Uri(url!);
            message.Method = HttpMethod.Delete;
            message.Content = new StringContent(JsonConvert.SerializeObject(favorites), Encoding.UTF8, "application/json-patch+json");

            var result = await client.SendAsync(message);
            // Only the status is reported; the response body is never read.
            return result.IsSuccessStatusCode;
        }
    }
}
