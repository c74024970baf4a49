using System.Net;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Factories;

/// <summary>
/// Builds HttpClients on the platform's native handler, given once by Init. Clients without
/// cookies share one handler, since a native handler is costly to create; a client with a cookie
/// container gets its own. Before Init, the managed HttpClientHandler stands in.
/// </summary>
public class HttpClientFactory : IHttpClientFactory
{
    private static INativeHttpMessageHandlerFactory _nativeHttpMessageHandlerFactory;
    private static HttpMessageHandler _sharedHandler;

    public static void Init(INativeHttpMessageHandlerFactory nativeHttpMessageHandlerFactory)
    {
        _nativeHttpMessageHandlerFactory = nativeHttpMessageHandlerFactory;
        _sharedHandler = null;
    }

    public HttpClient CreateHttpClient(CookieContainer cookieContainer)
    {
        var handler = _nativeHttpMessageHandlerFactory?.CreateNativeHandler(cookieContainer)
                      ?? new HttpClientHandler { CookieContainer = cookieContainer };
        return new HttpClient(handler);
    }

    public HttpClient CreateHttpClient()
    {
        _sharedHandler ??= _nativeHttpMessageHandlerFactory?.CreateNativeHandler() ?? new HttpClientHandler();
        // The shared handler outlives each client, so disposing a client leaves it usable.
        return new HttpClient(_sharedHandler, disposeHandler: false);
    }
}
