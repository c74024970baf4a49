// Stand-in for the Android host (Mono.Android and AndroidX): the application, activities and
// services the app derives from, pending intents, and the AndroidX permission and file helpers.
// The host (AndroidHost) drives their lifecycle on the UI thread as Android would.
using Android;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        public Application()
        {
            Context = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>
        /// The application context: the app's Application once it is created.
        /// </summary>
        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;

        /// <summary>
        /// Called once when the process starts, before any activity. The state is kept so a run can
        /// see that it happened.
        /// </summary>
        public virtual void OnCreate() => IsCreated = true;

        public bool IsCreated { get; private set; }
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed,
    }

    /// <summary>
    /// An activity: its content view tree, the intent that started it and its lifecycle, which
    /// each callback records in State.
    /// </summary>
    public class Activity : ContextWrapper
    {
        private readonly Android.Widget.FrameLayout _content;

        public Activity()
        {
            _content = new Android.Widget.FrameLayout(this) { Id = Android.Resource.Id.Content };
        }

        public Intent Intent { get; set; }

        public ActivityState State { get; private set; }

        public bool IsFinishing { get; internal set; }

        public T FindViewById<T>(int id) where T : Android.Views.View => _content.FindViewTraversal(id) as T;

        public bool MoveTaskToBack(bool nonRoot)
        {
            AndroidHost.Device.MoveTaskToBack();
            return true;
        }

        public void Finish() => AndroidHost.Device.Finish(this);

        public void RequestPermissions(string[] permissions, int requestCode) =>
            AndroidHost.Device.RequestPermissions(this, permissions, requestCode);

        protected internal virtual void OnCreate(Bundle savedInstanceState) => State = ActivityState.Created;

        protected internal virtual void OnStart() => State = ActivityState.Started;

        protected internal virtual void OnResume() => State = ActivityState.Resumed;

        protected internal virtual void OnPause() => State = ActivityState.Paused;

        protected internal virtual void OnStop() => State = ActivityState.Stopped;

        protected internal virtual void OnDestroy() => State = ActivityState.Destroyed;

        // The hooks below do nothing in Android's own Activity either: they are for the app.
        protected internal virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnRestart()
        {
        }

        protected internal virtual void OnNewIntent(Intent intent)
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// No view of the stand-in takes keys. Back, once up, leaves the activity: the task goes to
        /// the background from the root activity, any other activity finishes.
        /// </summary>
        public virtual bool DispatchKeyEvent(Android.Views.KeyEvent e)
        {
            if (e.KeyCode != Android.Views.Keycode.Back)
            {
                return false;
            }

            if (e.Action == Android.Views.KeyEventActions.Up)
            {
                AndroidHost.Device.OnBackPressed(this);
            }

            return true;
        }

        /// <summary>
        /// No view of the stand-in takes touches, so none is consumed.
        /// </summary>
        public virtual bool DispatchTouchEvent(Android.Views.MotionEvent ev) => false;
    }

    public class Service : ContextWrapper
    {
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
    }

    /// <summary>
    /// An intent handed to the system to start later, as when a notification is tapped.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            RequestCode = requestCode;
            Intent = intent;
            Flags = flags;
        }

        public int RequestCode { get; }

        public Intent Intent { get; }

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new(requestCode, intent, flags);

        /// <summary>
        /// Starts the intent, as Android does when the user taps the notification holding it.
        /// </summary>
        public void Send() => AndroidHost.Device.StartActivity(Intent);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            context.CheckSelfPermission(permission);
    }

    public static class FileProvider
    {
        /// <summary>
        /// A content URI for a file, given out by the provider that the manifest declares under
        /// that authority. An authority the manifest does not declare is refused, as on Android.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!AndroidHost.Device.Manifest.ProviderAuthorities.Contains(authority))
            {
                throw new ArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            }

            return Android.Net.Uri.Parse($"content://{authority}/root{file.AbsolutePath}");
        }
    }
}
