/*
 * Creates HttpClient instances, with or without a caller-supplied CookieContainer for cookie
 * state.
 */
using System.Net;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Factories;

public interface IHttpClientFactory
{
    HttpClient CreateHttpClient(CookieContainer cookieContainer);
    HttpClient CreateHttpClient();
}
