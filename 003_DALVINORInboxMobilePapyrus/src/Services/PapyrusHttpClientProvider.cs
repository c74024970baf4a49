/*
 * Returns the HttpClient given at construction; every call hands back that same instance.
 */
using System.Net.Http;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public class PapyrusHttpClientProvider : IPapyrusHttpClientProvider
{
    private HttpClient _httpClient;

    public PapyrusHttpClientProvider(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }
    
    public HttpClient GetHttpClientInstance()
    {
        return _httpClient;
    }
}
