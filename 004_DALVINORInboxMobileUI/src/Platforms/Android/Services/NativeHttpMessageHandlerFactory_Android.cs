/*
 * Creates Android-native HTTP handlers that never follow redirects; cookies are used only when a
 * container is passed in.
 */
namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

using Infrastructure.Factories;

using Xamarin.Android.Net;

using System.Net.Http;
using System.Net;

public class NativeHttpMessageHandlerFactory_Android : INativeHttpMessageHandlerFactory
{
  public HttpMessageHandler CreateNativeHandler(CookieContainer cookieContainer)
  {
    // With null, UseCookies is false and a blank container just fills the property.
    return new AndroidMessageHandler
    {
      CookieContainer = cookieContainer ?? new CookieContainer(),
      UseCookies = cookieContainer != null,
      AllowAutoRedirect = false,
    };
  }

  public HttpMessageHandler CreateNativeHandler()
  {
    return CreateNativeHandler(null);
  }
}
