// Stand-in for the Android host's HTTP handler (Xamarin.Android.Net in Mono.Android) and for the
// Android-only part of MSAL (Microsoft.Identity.Client's Android build): requests go out through
// .NET's own HTTP stack, and fail as on a phone while the device is offline.
using Android.App;
using Android.Content;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : System.Net.Http.HttpClientHandler
    {
        protected override async Task<System.Net.Http.HttpResponseMessage> SendAsync(
            System.Net.Http.HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!global::Android.AndroidHost.Device.IsOnline)
            {
                throw new System.Net.Http.HttpRequestException(
                    $"Unable to resolve host \"{request.RequestUri?.Host}\": No address associated with hostname");
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Takes the result of an activity that an interactive sign-in started. The last result is
    /// kept for a run to read.
    /// </summary>
    public static class AuthenticationContinuationHelper
    {
        public static (int RequestCode, Result ResultCode, Intent Data)? LastResult { get; private set; }

        public static bool SetAuthenticationContinuationEventArgs(int requestCode, Result resultCode, Intent data)
        {
            LastResult = (requestCode, resultCode, data);
            return data != null;
        }
    }

    /// <summary>
    /// The activity that a browser sign-in returns to.
    /// </summary>
    public class BrowserTabActivity : Activity
    {
    }
}
