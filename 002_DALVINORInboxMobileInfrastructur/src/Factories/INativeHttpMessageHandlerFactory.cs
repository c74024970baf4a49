using System.Net;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Factories;

public interface INativeHttpMessageHandlerFactory
{
    /// <summary>
    /// Creates a native HttpClient based handler using the platform specific implementation
    /// Note that the handler creation may take some time so use caching appropriately or keep
    /// the number of handles created to a minimum. The handler is appropriate for use with
    /// HttpClient and can be passed to a ServiceClient implementation as well
    /// </summary>
    HttpMessageHandler CreateNativeHandler(CookieContainer cookieContainer);
    /// <summary>
    /// Creation cost matches the overload above, so reuse the handler rather than building one per
    /// request or per client.
    /// </summary>
    HttpMessageHandler CreateNativeHandler();
}
