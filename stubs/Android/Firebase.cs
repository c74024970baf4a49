// Stand-in for the Android host's Firebase Cloud Messaging and Google Play services bindings
// (Xamarin.Firebase.Messaging, Xamarin.GooglePlayServices): the device's FCM token, one per
// installation and kept on the device, the messaging service that receives pushes, and the
// Play services check. AndroidHost.Device.ReceivePush delivers a push to the app.
using Android;
using Android.Content;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>
    /// A finished Play services task; success listeners are called on the UI thread.
    /// </summary>
    public sealed class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public bool IsSuccessful => Result != null;

        public Java.Lang.Object Result { get; }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            if (IsSuccessful)
            {
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => listener.OnSuccess(Result));
            }

            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public sealed class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new();

        public int IsGooglePlayServicesAvailable(Context context) =>
            AndroidHost.Device.PlayServicesAvailable ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new();

        /// <summary>
        /// The installation's token; it fails without Play services.
        /// </summary>
        public Android.Gms.Tasks.Task GetToken() =>
            new(AndroidHost.Device.PlayServicesAvailable ? new Java.Lang.String(AndroidHost.Device.FcmToken) : null);
    }

    /// <summary>
    /// The service that Firebase hands new tokens and received messages to.
    /// </summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        // Hooks for the app: Firebase's own service does nothing in them.
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification _notification;

        /// <summary>
        /// A message as it arrives: its data payload and, when the sender gave one, a notification
        /// payload.
        /// </summary>
        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            Data = data;
            _notification = notification;
            SentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public IDictionary<string, string> Data { get; }

        public long SentTime { get; }

        public Notification GetNotification() => _notification;

        public sealed class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
