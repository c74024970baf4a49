/*
 * Each public SendAsync overload passes to SendCoreAsync, which gets its URL from BuildUrl.
 * SendCoreAsync adds the optional headers and token, sends the request on the injected HttpClient
 * and returns the raw response text. The typed overload then reads that text with
 * SerializerSettings. BaseUrl, AuthorizationService and InternetStateProvider are settable and are
 * read on every request, so a change to them applies from the next call on. A network failure is
 * reported to InternetStateProvider before the exception is rethrown to the caller.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace DALVINOR.Inbox.Mobile.Infrastructure;

/// <summary>
/// The HTTP plumbing the Inbox and service monitor API clients share: builds the URL from BaseUrl,
/// the route and the API version, sends JSON with the signed-in user's bearer token, and turns a
/// non-success answer into ApiException.
/// </summary>
public class InboxBaseApiSpecClientService
{
    /// <summary>
    /// Each ZUMO header is added only when the caller passes its value, and TryAddWithoutValidation
    /// sends it as given.
    /// </summary>
    private const string ZUMO_API_VERSION_HEADER = "ZUMO-API-VERSION";
    private const string ZUMO_INSTALLATION_ID_HEADER = "X-ZUMO-INSTALLATION-ID";

    /// <summary>
    /// Camel-cased property names and enum names as text, both ways; null values are left out.
    /// </summary>
    public static readonly JsonSerializerSettings SerializerSettings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        NullValueHandling = NullValueHandling.Ignore,
        Converters = { new StringEnumConverter() }
    };

    /// <summary>
    /// Given by the subclass; this class never disposes it, so one client serves every request.
    /// </summary>
    private readonly HttpClient _httpClient;

    public string BaseUrl { get; set; }

    /// <summary>
    /// Gives the bearer token of each request; without it requests go out unauthenticated.
    /// </summary>
    public IAuthorizationService AuthorizationService { get; set; }

    /// <summary>
    /// Told when a request cannot reach the server.
    /// </summary>
    public IInternetStateProvider InternetStateProvider { get; set; }

    protected InboxBaseApiSpecClientService(string baseUrl, HttpClient httpClient)
    {
        BaseUrl = baseUrl;
        _httpClient = httpClient;
    }

    /// <summary>
    /// methodName is filled by the compiler with the calling client method's name and reaches
    /// GoOfflineAsync. A response body of JSON null yields null here.
    /// </summary>
    protected async Task<T> SendAsync<T>(HttpMethod method, string route, string version, object? body = null,
        string? zumoApiVersion = null, string? zumoInstallationId = null, string? id = null, Dictionary<string, object?>? query = null,
        CancellationToken cancellationToken = default, [CallerMemberName] string methodName = "")
    {
        var responseText = await SendCoreAsync(method, route, version, body, zumoApiVersion, zumoInstallationId, id, query, methodName, cancellationToken);
        return JsonConvert.DeserializeObject<T>(responseText, SerializerSettings)!;
    }

    /// <summary>
    /// Throws on a non-success status just like the typed overload, but discards the response text.
    /// </summary>
    protected Task SendAsync(HttpMethod method, string route, string version, object? body = null,
        string? zumoApiVersion = null, string? zumoInstallationId = null, string? id = null, Dictionary<string, object?>? query = null,
        CancellationToken cancellationToken = default, [CallerMemberName] string methodName = "")
        => SendCoreAsync(method, route, version, body, zumoApiVersion, zumoInstallationId, id, query, methodName, cancellationToken);

    private async Task<string> SendCoreAsync(HttpMethod method, string route, string version, object? body,
        string? zumoApiVersion, string? zumoInstallationId, string? id, Dictionary<string, object?>? query,
        string methodName, CancellationToken cancellationToken)
    {
        var url = BuildUrl(route, version, id, query);
        // The using disposes the request and its content once the response has been read.
        using var request = new HttpRequestMessage(method, url);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        // Without a body no content is sent. A body is serialized with the same camel-case,
        // null-omitting settings used for responses.
        if (body != null)
        {
            request.Content = new StringContent(JsonConvert.SerializeObject(body, SerializerSettings), Encoding.UTF8, "application/json");
        }
        if (zumoApiVersion != null)
        {
            request.Headers.TryAddWithoutValidation(ZUMO_API_VERSION_HEADER, zumoApiVersion);
        }
        if (zumoInstallationId != null)
        {
            request.Headers.TryAddWithoutValidation(ZUMO_INSTALLATION_ID_HEADER, zumoInstallationId);
        }

        // The token is asked for on every request, so a refreshed token is used from the next call
        // on. Without a service or with an empty token, no Authorization header is sent.
        var tokenInfo = AuthorizationService == null ? null : await AuthorizationService.GetTokenInfo();
        if (!string.IsNullOrEmpty(tokenInfo?.AccessToken))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenInfo.AccessToken);
        }

        HttpResponseMessage response;
        try
        {
            response = await _httpClient.SendAsync(request, cancellationToken);
        }
        catch (HttpRequestException)
        {
            if (InternetStateProvider != null)
            {
                await InternetStateProvider.GoOfflineAsync(methodName, url);
            }
            throw;
        }

        using (response)
        {
            // The body is read before the status check, so ApiException can carry the server's
            // error text.
            var responseText = await response.Content.ReadAsStringAsync(cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // A 404 answer, for example, throws with "...was not expected (404)." and
                // StatusCode 404.
                throw new ApiException($"The HTTP status code of the response was not expected ({(int)response.StatusCode}).",
                    (int)response.StatusCode, responseText);
            }
            return responseText;
        }
    }

    /// <summary>
    /// BaseUrl + route, with {version} and {id} filled in and the non-null query values appended;
    /// dates go out in round-trip ("o") form.
    /// </summary>
    private string BuildUrl(string route, string version, string? id, Dictionary<string, object?>? query)
    {
        // With route "api/v{version}/items/{id}", version "1.0" and id "a b", the path becomes
        // "api/v1.0/items/a%20b".
        var path = route.Replace("{version}", Uri.EscapeDataString(version));
        // When id is null, a "{id}" in the route stays in the path as literal text.
        if (id != null)
        {
            path = path.Replace("{id}", Uri.EscapeDataString(id));
        }

        var url = new StringBuilder(BaseUrl?.TrimEnd('/')).Append('/').Append(path);
        // The first value that is kept gets '?' and later ones get '&', so a route must not carry
        // a query of its own.
        var separator = '?';
        foreach (var (name, value) in query ?? new())
        {
            // A null value leaves its name out entirely rather than sending an empty "name=".
            if (value == null)
            {
                continue;
            }
            // Other values use the invariant culture, so 1.5 goes out as "1.5" and true as "True"
            // whatever the device's culture.
            var text = value is DateTimeOffset date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            // Names and values are escaped, so the ':' and '+' of a round-trip date go out as %3A
            // and %2B.
            url.Append(separator).Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(text!));
            separator = '&';
        }
        return url.ToString();
    }
}
