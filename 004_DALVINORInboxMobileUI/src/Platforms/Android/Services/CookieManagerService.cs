/*
 * Bridges the Android WebView cookie store to .NET: it copies a site's cookies into a
 * CookieContainer for HTTP calls, checks for a session cookie, and clears the store when given
 * sites have cookies.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

using Core.Interfaces;
using global::Android.Webkit;
using System.Net;
using System.Threading.Tasks;
using Infrastructure.Logger;

public class CookieManagerService(ILogger logger) : ICookieManagerService
{
  private readonly ILogger _logger = logger;

  public Task<CookieContainer> GetCookieContainerAsync(string domain)
  {  
    var cookies = CookieManager.Instance?.GetCookie(domain);
    var cookieContainer = new CookieContainer();
    if (cookies == null)
    {
      return Task.FromResult(cookieContainer);
    }

    // Splits "a=1; b=x=y; c=p:q; d=" into pairs: a=1 and b=x=y are kept because the split stops at
    // the first '=', c is dropped for its ':', d for its empty value.
    cookies.Split("; ")
    .Select(cookie => cookie.Split("=", 2))
    .Where(keyValuePair => keyValuePair.Length == 2 && !string.IsNullOrWhiteSpace(keyValuePair[0]) && !string.IsNullOrWhiteSpace(keyValuePair[1]) && !keyValuePair[1].Contains(':') && !keyValuePair[1].Contains(','))
    .ToList()
    .ForEach(keyValuePair =>
    {
      try
      {
        // domain must be an absolute URI; only a CookieException is caught, so a rejected cookie
        // is logged and skipped.
        cookieContainer.Add(new Uri(domain), new Cookie(keyValuePair[0], keyValuePair[1]));
      }
      catch (CookieException e)
      {
        _logger.LogError(e, "Error while adding cookie to cookie container", nameof(GetCookieContainerAsync));
      }
    });

    return Task.FromResult(cookieContainer);
  }

  public async Task DeleteCookiesIfFoundInSabre()
  {
    string domain = "https://schedule.example";

    if (!string.IsNullOrEmpty(CookieManager.Instance?.GetCookie(domain)))
    {
      // RemoveAllCookies clears the whole WebView cookie store, not only this site's cookies.
      CookieManager.Instance?.RemoveAllCookies(null);
    }
  }

  public async Task<bool> IsSABRESessioIDExistInCookie()
  {
    string domain = "https://schedule.example";
    // A substring test on the whole cookie string, so the name also matches inside another
    // cookie's value.
    return CookieManager.Instance?.GetCookie(domain)?.Contains("SabreSessionId") ?? false;
  }

  public Task DeleteReserveCookies()
  {
    string domain = "https://reserve.example";

    if (!string.IsNullOrEmpty(CookieManager.Instance?.GetCookie(domain)))
    {
      CookieManager.Instance?.RemoveAllCookies(null);
    }

    return Task.CompletedTask;
  }
}
