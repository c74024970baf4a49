// Stand-in for the Android host (Mono.Android): contexts, intents, URIs and the system settings,
// all backed by the one stand-in device that AndroidHost.Install set up.
using Android.Content.PM;

namespace Android.Content
{
    /// <summary>
    /// What every app component can reach: its package, its folders under the device's data
    /// folder, the system services, starting activities and checking permissions.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        public string PackageName => AndroidHost.Device.Manifest.Package;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File DataDir => new Java.IO.File(AndroidHost.Device.DataFolder);

        // As on Android, asking for an app folder creates it again when it was deleted.
        public Java.IO.File FilesDir => AndroidHost.Device.Folder("files");

        public Java.IO.File CacheDir => AndroidHost.Device.Folder("cache");

        public Java.IO.File ExternalCacheDir => AndroidHost.Device.Folder(Path.Combine("external", "cache"));

        public Java.Lang.Object GetSystemService(string name) =>
            name == NotificationService ? AndroidHost.Device.NotificationManager : null;

        public void StartActivity(Intent intent) => AndroidHost.Device.StartActivity(intent);

        public Permission CheckSelfPermission(string permission) =>
            AndroidHost.Device.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
    }

    /// <summary>
    /// Reads the system's settings (Settings.Secure).
    /// </summary>
    public sealed class ContentResolver : Java.Lang.Object
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    /// <summary>
    /// A request to start an activity: an action and data for another app, or the activity class
    /// of this app given by type.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        private readonly Dictionary<string, object> _extras = new();

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// The activity class of this app that the intent starts, if it names one.
        /// </summary>
        public Type ComponentType { get; }

        /// <summary>
        /// The extras put into the intent, by name.
        /// </summary>
        public IReadOnlyDictionary<string, object> ExtraValues => _extras;

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string : null;

        private Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public override string ToString() =>
            $"Intent {{ act={Action} dat={Data} typ={Type} cmp={ComponentType?.FullName} extras=[{string.Join(", ", _extras.Keys)}] }}";
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new(uriString);

        public string Scheme
        {
            get
            {
                var colon = _value.IndexOf(':');
                return colon > 0 ? _value[..colon] : null;
            }
        }

        public override string ToString() => _value;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionBiometricEnroll = "android.settings.BIOMETRIC_ENROLL";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The device's secure settings: the ANDROID_ID is kept per installation under the data
            /// folder. A setting the device does not have reads as null.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) =>
                name == AndroidId ? AndroidHost.Device.AndroidId : null;
        }
    }

    public static class DocumentsContract
    {
        public static class Document
        {
            public const string MimeTypeDir = "vnd.android.document/directory";
        }
    }
}
