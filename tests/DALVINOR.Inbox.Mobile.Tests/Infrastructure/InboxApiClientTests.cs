/*
 * Runs the API clients through an HttpClient whose handler records the request it receives and
 * answers with a fixed status and body, so no network is used. One test checks that a non-success
 * status becomes an ApiException carrying the status code and the response text, for two different
 * clients. The other checks the method, escaped route, headers and camelCase JSON body of a PUT.
 */
using System.Net;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;

namespace DALVINOR.Inbox.Mobile.Tests.Infrastructure;

/// <summary>
/// The API clients' HTTP path: the request they build and a non-success answer as ApiException.
/// </summary>
public class InboxApiClientTests
{
    /// <summary>
    /// Keeps only the last request sent. The body is read inside SendAsync, so it can be asserted
    /// after the client call returns.
    /// </summary>
    private sealed class ReplyHandler(HttpStatusCode status, string body) : HttpMessageHandler
    {
        public HttpRequestMessage Request { get; private set; }
        public string RequestBody { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            return new HttpResponseMessage(status) { Content = new StringContent(body) };
        }
    }

    [Fact]
    public async Task NonSuccessAnswer_ThrowsApiExceptionWithStatusAndText()
    {
        var handler = new ReplyHandler(HttpStatusCode.NotFound, "no note for 9.9");
        // This base URL ends in a slash and the one at the second test does not. Both must give a
        // single slash before api.
        var client = new InboxApiSpecClientService("https://inbox.test/", new HttpClient(handler));

        // The 404 must surface as an exception, not as a returned value.
        var ex = await Assert.ThrowsAsync<ApiException>(() => client.AppVersionReleaseNotesAsync("9.9", "1.0"));
        Assert.Equal(404, ex.StatusCode);
        Assert.Equal("no note for 9.9", ex.Response);
        // The query carries userAppVersion taken from the first argument.
        Assert.Equal("https://inbox.test/api/v1.0/releasenotes?userAppVersion=9.9", handler.Request.RequestUri.ToString());

        // A second client, built without a trailing slash, must map a 500 the same way.
        var monitor = new InboxServiceMonitorApiClientService("https://monitor.test", new HttpClient(new ReplyHandler(HttpStatusCode.InternalServerError, "down")));
        Assert.Equal(500, (await Assert.ThrowsAsync<ApiException>(() => monitor.CurrentUserAsync("1.0"))).StatusCode);
    }

    [Fact]
    public async Task Request_CarriesRouteIdZumoHeadersAndCamelCaseJson()
    {
        var handler = new ReplyHandler(HttpStatusCode.OK, "");
        var client = new InboxApiSpecClientService("https://inbox.test", new HttpClient(handler));

        // The id "c 1" contains a space, so the route segment must be escaped as %20.
        await client.ConfigurationsPUTAsync("c 1", "1.0", "3.0.0", "install-7", new UserConfigurationDto { UserId = "42" });

        Assert.Equal(HttpMethod.Put, handler.Request.Method);
        Assert.Equal("https://inbox.test/api/v1.0/currentUser/configurations/c%201", handler.Request.RequestUri.AbsoluteUri);
        // The third and fourth arguments are sent as ZUMO headers, each exactly once.
        Assert.Equal("3.0.0", handler.Request.Headers.GetValues("ZUMO-API-VERSION").Single());
        Assert.Equal("install-7", handler.Request.Headers.GetValues("X-ZUMO-INSTALLATION-ID").Single());
        // The body is exactly this object in camelCase, so no other property is written.
        Assert.Equal("{\"userId\":\"42\"}", handler.RequestBody);
    }
}
