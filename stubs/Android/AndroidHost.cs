// Stand-in for the Android host itself: the one call that installs a stand-in device (its state
// kept under a data folder, so a second start sees the first's) with the device side of MAUI
// Essentials and a UI thread, and the device, which starts the app from its manifest, drives the
// lifecycle of its activities, delivers pushes and keeps what the app did on the phone.
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Webkit;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;

namespace Android;

public static class AndroidHost
{
    /// <summary>
    /// The device of the calling app process: the phone it runs on, or for code outside every app
    /// the installed one.
    /// </summary>
    public static AndroidDevice Device => UiThread.Current?.Device ?? throw new InvalidOperationException("AndroidHost.Install has not been called.");

    /// <summary>
    /// Installs a stand-in device whose state lives under dataFolder, and installs the device
    /// side of MAUI Essentials, MAUI's dispatcher and Essentials' main thread on the UI thread.
    /// The app's package (AndroidManifest.xml and its asset files) is read from packageFolder,
    /// by default the folder the app runs from. The app of the phone installed before ends, as
    /// its process would.
    /// </summary>
    public static AndroidDevice Install(string dataFolder, string packageFolder = null)
    {
        UiThread.EndInstalled();
        var device = new AndroidDevice(dataFolder, packageFolder ?? AppContext.BaseDirectory);
        // On Android, .NET's personal folder (SpecialFolder.MyDocuments) is the app's files
        // directory; on Linux .NET reads it from XDG_DOCUMENTS_DIR.
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", device.Folder("files").AbsolutePath);
        _ = new Android.App.Application();
        EssentialsHooks.Install(device);
        device.UiThread.Install();
        return device;
    }
}

/// <summary>
/// A permission request the app made, with the user's answers.
/// </summary>
public sealed class PermissionRequest(int requestCode, string[] permissions, Permission[] answers)
{
    public int RequestCode { get; } = requestCode;
    public IReadOnlyList<string> Permissions { get; } = permissions;
    public IReadOnlyList<Permission> Answers { get; } = answers;

    /// <summary>
    /// Whether the app handed the answers on to Essentials (Platform.OnRequestPermissionsResult).
    /// </summary>
    public bool SeenByEssentials { get; internal set; }
}

/// <summary>
/// The parts of the app's AndroidManifest.xml that the device reads: its identity, the
/// permissions it declares, its file provider, and the application, launcher activity and
/// messaging service classes (named by their .NET type names).
/// </summary>
public sealed class AndroidManifest
{
    private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

    private AndroidManifest(XElement manifest)
    {
        var application = manifest.Element("application");
        Package = (string)manifest.Attribute("package");
        VersionCode = (string)manifest.Attribute(A + "versionCode");
        VersionName = (string)manifest.Attribute(A + "versionName");
        Label = (string)application.Attribute(A + "label");
        ApplicationName = (string)application.Attribute(A + "name");
        Permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(A + "name")).ToHashSet();
        ProviderAuthorities = application.Elements("provider").Select(e => (string)e.Attribute(A + "authorities")).ToHashSet();
        LauncherActivityName = NameWithAction(application.Elements("activity"), "android.intent.action.MAIN");
        MessagingServiceName = NameWithAction(application.Elements("service"), "com.google.firebase.MESSAGING_EVENT");
    }

    public string Package { get; }
    public string VersionCode { get; }
    public string VersionName { get; }
    public string Label { get; }
    public string ApplicationName { get; }
    public string LauncherActivityName { get; }
    public string MessagingServiceName { get; }
    public IReadOnlySet<string> Permissions { get; }
    public IReadOnlySet<string> ProviderAuthorities { get; }

    internal static AndroidManifest Load(string path) => new(XDocument.Load(path).Root);

    /// <summary>
    /// The class the manifest names, from the loaded assemblies or the assembly named by one
    /// of its leading namespaces.
    /// </summary>
    internal static Type ResolveType(string name)
    {
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.GetType(name) is { } type)
            {
                return type;
            }
        }

        for (var dot = name.LastIndexOf('.'); dot > 0; dot = name.LastIndexOf('.', dot - 1))
        {
            try
            {
                if (Assembly.Load(name[..dot]).GetType(name) is { } type)
                {
                    return type;
                }
            }
            catch (FileNotFoundException)
            {
            }
        }

        throw new TypeLoadException($"The manifest names {name}, which no assembly of the app holds.");
    }

    private static string NameWithAction(IEnumerable<XElement> components, string action) =>
        components
            .Where(c => c.Elements("intent-filter").Elements("action").Any(a => (string)a.Attribute(A + "name") == action))
            .Select(c => (string)c.Attribute(A + "name"))
            .FirstOrDefault();
}

/// <summary>
/// The stand-in phone. Its ANDROID_ID, FCM token, granted permissions, cookies and badge are
/// kept in device.json under the data folder; preferences and secure storage sit beside it.
/// What the app did (intents started, notifications, permission requests, vibrations) and what
/// a run may change (network, theme, Play services, installed apps, permission answers) are
/// here.
/// </summary>
public sealed class AndroidDevice
{
    private readonly string _statePath;
    private readonly List<Activity> _activities = new();
    private readonly List<Intent> _startedIntents = new();
    private readonly List<PermissionRequest> _permissionRequests = new();
    private readonly List<TimeSpan> _vibrations = new();
    private readonly List<Exception> _uiThreadExceptions = new();
    private bool _applicationStarted;
    private DateTime _vibratingUntil;

    internal AndroidDevice(string dataFolder, string packageFolder)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        PackageFolder = Path.GetFullPath(packageFolder);
        Directory.CreateDirectory(DataFolder);
        Manifest = AndroidManifest.Load(Path.Combine(PackageFolder, "AndroidManifest.xml"));
        _statePath = Path.Combine(DataFolder, "device.json");
        State = DataFile.Load<DeviceState>(_statePath);
        if (State.AndroidId == null)
        {
            State.AndroidId = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
            Save();
        }

        NotificationManager = new NotificationManager();
        CookieManager = new CookieManager(this);
        UiThread = new UiThread(this);
    }

    public string DataFolder { get; }

    public string PackageFolder { get; }

    public AndroidManifest Manifest { get; }

    public NotificationManager NotificationManager { get; }

    public CookieManager CookieManager { get; }

    public string AndroidId => State.AndroidId;

    /// <summary>
    /// The installation's FCM token, made on first use; Firebase then tells the app's
    /// messaging service of it.
    /// </summary>
    public string FcmToken
    {
        get
        {
            string token;
            lock (State)
            {
                if (State.FcmToken != null)
                {
                    return State.FcmToken;
                }

                token = State.FcmToken = $"{Base64Url(16)}:APA91b{Base64Url(100)}";
                Save();
            }

            if (_applicationStarted && Manifest.MessagingServiceName != null)
            {
                _ = Task.Run(() => CreateMessagingService().OnNewToken(token));
            }

            return token;
        }
    }

    public int BadgeCount
    {
        get => State.BadgeCount;
        set
        {
            lock (State)
            {
                State.BadgeCount = value;
                Save();
            }
        }
    }

    public IReadOnlySet<string> GrantedPermissions
    {
        get
        {
            lock (State)
            {
                return State.GrantedPermissions.ToHashSet();
            }
        }
    }

    /// <summary>
    /// How the user answers a permission dialog, by permission; by default every permission
    /// the manifest declares is granted.
    /// </summary>
    public Func<string, bool> AnswerPermission { get; set; } = _ => true;

    public bool PlayServicesAvailable { get; set; } = true;

    /// <summary>
    /// The URI schemes that an installed app opens (browser, dialer, e-mail, messages).
    /// </summary>
    public ISet<string> HandledSchemes { get; } = new HashSet<string> { "http", "https", "tel", "mailto", "sms", "smsto" };

    public bool IsOnline => Connectivity.IsOnline;

    public bool IsDarkTheme { get; private set; }

    public bool IsVibrating => DateTime.UtcNow < _vibratingUntil;

    public Activity CurrentActivity
    {
        get
        {
            lock (_activities)
            {
                return _activities.LastOrDefault();
            }
        }
    }

    public IReadOnlyList<Intent> StartedIntents => Snapshot(_startedIntents);

    public IReadOnlyList<PermissionRequest> PermissionRequests => Snapshot(_permissionRequests);

    public IReadOnlyList<TimeSpan> Vibrations => Snapshot(_vibrations);

    /// <summary>
    /// Exceptions that escaped work on the UI thread; each would have ended the app on a phone.
    /// </summary>
    public IReadOnlyList<Exception> UiThreadExceptions => Snapshot(_uiThreadExceptions);

    internal DeviceState State { get; }

    internal UiThread UiThread { get; }

    internal Dictionary<Type, object> Essentials { get; } = new();

    internal DeviceConnectivity Connectivity { get; } = new();

    /// <summary>
    /// Turns the network off or on; the app hears of it through Connectivity.
    /// </summary>
    public void SetOnline(bool online) => Connectivity.SetOnline(online);

    /// <summary>
    /// Switches the device's theme and tells the running app, as a configuration change does.
    /// </summary>
    public void SetDarkTheme(bool dark)
    {
        IsDarkTheme = dark;
        MainThread.BeginInvokeOnMainThread(() => Microsoft.Maui.MauiApplication.Current?.Application?.ThemeChanged());
    }

    /// <summary>
    /// Taps the app's icon: starts the process (the manifest's application) and the launcher
    /// activity, or brings a running app back to the front. Completes once the activity is
    /// resumed.
    /// </summary>
    public Task<Activity> LaunchAsync() => MainThread.InvokeOnMainThreadAsync(() =>
    {
        if (CurrentActivity != null)
        {
            Foreground();
            return CurrentActivity;
        }

        StartApplication();
        Start(new Intent(Android.App.Application.Context, AndroidManifest.ResolveType(Manifest.LauncherActivityName)));
        return CurrentActivity;
    });

    /// <summary>
    /// Whether the app has finished what it began on the UI thread: no async lifecycle method
    /// (OnCreate, OnResume...) still running and no work queued there.
    /// </summary>
    public bool IsIdle => UiThread.IsIdle;

    /// <summary>
    /// Sends the app to the background (Home): its activity is paused and stopped.
    /// </summary>
    public Task MoveToBackgroundAsync() => MainThread.InvokeOnMainThreadAsync(Background);

    /// <summary>
    /// Brings the app back from the background: its activity restarts and resumes.
    /// </summary>
    public Task BringToForegroundAsync() => MainThread.InvokeOnMainThreadAsync(Foreground);

    /// <summary>
    /// Delivers a push: Firebase starts the app's process if needed and hands the message to
    /// a new instance of its messaging service, off the UI thread. Without Play services
    /// nothing arrives.
    /// </summary>
    public async Task ReceivePushAsync(RemoteMessage message)
    {
        if (!PlayServicesAvailable)
        {
            return;
        }

        await MainThread.InvokeOnMainThreadAsync(StartApplication);
        await Task.Run(() => CreateMessagingService().OnMessageReceived(message));
    }

    internal Java.IO.File Folder(string relativePath)
    {
        var path = Path.Combine(DataFolder, relativePath);
        Directory.CreateDirectory(path);
        return new Java.IO.File(path);
    }

    internal bool IsSystemPath(string path) => path == DataFolder || path == _statePath;

    internal void Save()
    {
        lock (State)
        {
            DataFile.Save(_statePath, State);
        }
    }

    /// <summary>
    /// Records the intent; one that names an activity of the app starts it on the UI thread.
    /// </summary>
    internal void StartActivity(Intent intent)
    {
        lock (_startedIntents)
        {
            _startedIntents.Add(intent);
        }

        if (intent.ComponentType != null)
        {
            MainThread.BeginInvokeOnMainThread(() => Start(intent));
        }
    }

    internal void MoveTaskToBack() => MainThread.BeginInvokeOnMainThread(Background);

    internal void Finish(Activity activity)
    {
        activity.IsFinishing = true;
        MainThread.BeginInvokeOnMainThread(() =>
        {
            if (activity.State == ActivityState.Resumed)
            {
                activity.OnPause();
            }

            lock (_activities)
            {
                _activities.Remove(activity);
            }

            activity.OnStop();
            activity.OnDestroy();
            Foreground();
        });
    }

    internal void OnBackPressed(Activity activity)
    {
        lock (_activities)
        {
            if (_activities.Count > 1)
            {
                Finish(activity);
                return;
            }
        }

        MoveTaskToBack();
    }

    /// <summary>
    /// Asks the user for each permission not yet granted; one the manifest does not declare is
    /// denied without asking. The answers reach the activity on the UI thread.
    /// </summary>
    internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
    {
        var answers = permissions.Select(permission =>
        {
            lock (State)
            {
                if (!State.GrantedPermissions.Contains(permission))
                {
                    if (!Manifest.Permissions.Contains(permission) || !AnswerPermission(permission))
                    {
                        return Permission.Denied;
                    }

                    State.GrantedPermissions.Add(permission);
                    Save();
                }

                return Permission.Granted;
            }
        }).ToArray();

        lock (_permissionRequests)
        {
            _permissionRequests.Add(new PermissionRequest(requestCode, permissions, answers));
        }

        MainThread.BeginInvokeOnMainThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, answers));
    }

    internal void PermissionResultsSeen(int requestCode, string[] permissions, Permission[] grantResults)
    {
        lock (_permissionRequests)
        {
            var request = _permissionRequests.LastOrDefault(r => r.RequestCode == requestCode && r.Permissions.SequenceEqual(permissions));
            if (request != null)
            {
                request.SeenByEssentials = true;
            }
        }
    }

    internal void Vibrate(TimeSpan duration)
    {
        _vibratingUntil = DateTime.UtcNow + duration;
        if (duration > TimeSpan.Zero)
        {
            lock (_vibrations)
            {
                _vibrations.Add(duration);
            }
        }
    }

    internal void UnhandledExceptionOnUiThread(Exception exception)
    {
        lock (_uiThreadExceptions)
        {
            _uiThreadExceptions.Add(exception);
        }
    }

    private void StartApplication()
    {
        if (_applicationStarted)
        {
            return;
        }

        _applicationStarted = true;
        var application = (Android.App.Application)Activator.CreateInstance(
            AndroidManifest.ResolveType(Manifest.ApplicationName),
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
            [IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer], null);
        application.OnCreate();
    }

    /// <summary>
    /// Starts an activity of the app. A single-top activity already on top gets the intent
    /// through OnNewIntent; otherwise a new one is created and covers the one on top.
    /// </summary>
    private void Start(Intent intent)
    {
        var top = CurrentActivity;
        if (top != null && top.GetType() == intent.ComponentType
            && top.GetType().GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
        {
            if (top.State == ActivityState.Resumed)
            {
                top.OnPause();
            }

            top.OnNewIntent(intent);
            Foreground();
            return;
        }

        var activity = (Activity)Activator.CreateInstance(intent.ComponentType, nonPublic: true);
        activity.Intent = intent;
        if (top?.State == ActivityState.Resumed)
        {
            top.OnPause();
        }

        lock (_activities)
        {
            _activities.Add(activity);
        }

        activity.OnCreate(null);
        activity.OnStart();
        activity.OnPostCreate(null);
        activity.OnResume();
        if (top?.State == ActivityState.Paused)
        {
            top.OnStop();
        }
    }

    private void Background()
    {
        var top = CurrentActivity;
        if (top?.State == ActivityState.Resumed)
        {
            top.OnPause();
        }

        if (top?.State == ActivityState.Paused)
        {
            top.OnStop();
        }
    }

    private void Foreground()
    {
        var top = CurrentActivity;
        if (top?.State == ActivityState.Stopped)
        {
            top.OnRestart();
            top.OnStart();
        }

        if (top?.State is ActivityState.Started or ActivityState.Paused)
        {
            top.OnResume();
        }
    }

    private FirebaseMessagingService CreateMessagingService() =>
        (FirebaseMessagingService)Activator.CreateInstance(AndroidManifest.ResolveType(Manifest.MessagingServiceName));

    private static IReadOnlyList<T> Snapshot<T>(List<T> list)
    {
        lock (list)
        {
            return list.ToList();
        }
    }

    private static string Base64Url(int bytes) =>
        Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}

internal sealed class DeviceState
{
    public string AndroidId { get; set; }
    public string FcmToken { get; set; }
    public int BadgeCount { get; set; }
    public List<string> GrantedPermissions { get; set; } = new();
    public Dictionary<string, Dictionary<string, string>> Cookies { get; set; } = new();
}
