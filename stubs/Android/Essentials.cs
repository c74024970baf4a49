// Stand-in for the device side of MAUI Essentials on Android, which plain net10.0 Essentials
// lacks: preferences and secure storage kept in files under the device's data folder, the app's
// folders and package files, the network, the device and its screen, the app's own information,
// and the launcher, browser, e-mail, dialer, SMS and share screens, which start intents on the
// device. EssentialsHooks installs them through Essentials' internal SetDefault/SetCurrent hooks,
// each behind a router to the phone of the calling app process.
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Android;

/// <summary>
/// Gives each Essentials API a router that sends every call to the calling process's phone. Behind
/// the routers sit per-device implementations, kept in the device's Essentials table, that write
/// plain JSON files under the device's data folder or start intents through the device. The
/// main-thread and dispatcher hooks send queued work to the UI thread's dispatcher.
/// </summary>
internal static class EssentialsHooks
{
    public static void Install(AndroidDevice device)
    {
        Hook<IPreferences>(device, typeof(Preferences), "SetDefault", new DevicePreferences(Path.Combine(device.DataFolder, "shared_prefs.json")));
        Hook<ISecureStorage>(device, typeof(SecureStorage), "SetDefault", new DeviceSecureStorage(Path.Combine(device.DataFolder, "secure_storage.json")));
        Hook<IFileSystem>(device, typeof(FileSystem), "SetCurrent", new DeviceFileSystem(device));
        Hook<IConnectivity>(device, typeof(Connectivity), "SetCurrent", device.Connectivity);
        Hook<IDeviceInfo>(device, typeof(DeviceInfo), "SetCurrent", new DeviceInformation());
        Hook<IDeviceDisplay>(device, typeof(DeviceDisplay), "SetCurrent", new DeviceScreen());
        Hook<IAppInfo>(device, typeof(AppInfo), "SetCurrent", new DeviceAppInfo(device));
        Hook<ILauncher>(device, typeof(Launcher), "SetDefault", new DeviceLauncher(device));
        Hook<IBrowser>(device, typeof(Browser), "SetDefault", new DeviceBrowser(device));
        Hook<IEmail>(device, typeof(Email), "SetDefault", new DeviceEmail(device));
        Hook<IPhoneDialer>(device, typeof(PhoneDialer), "SetDefault", new DevicePhoneDialer(device));
        Hook<ISms>(device, typeof(Sms), "SetDefault", new DeviceSms(device));
        Hook<IShare>(device, typeof(Share), "SetDefault", new DeviceShare(device));
        Hook<IVibration>(device, typeof(Vibration), "SetDefault", new DeviceVibration(device));

        DispatcherProvider.SetCurrent(UiDispatcherProvider.Instance);
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, [(Func<bool>)(() => UiThread.IsUiThread), (Action<Action>)(action => UiThread.Current.Dispatcher.Dispatch(action))]);
    }

    /// <summary>
    /// Keeps the device's implementation of an Essentials API and hands Essentials a router to the
    /// implementation of the calling process's phone.
    /// </summary>
    private static void Hook<T>(AndroidDevice device, Type essentialsType, string hook, T implementation) where T : class
    {
        device.Essentials[typeof(T)] = implementation;
        (essentialsType.GetMethod(hook, BindingFlags.Static | BindingFlags.NonPublic)
         ?? throw new MissingMethodException(essentialsType.FullName, hook)).Invoke(null, [ProcessRouter<T>.Create()]);
    }

    /// <summary>
    /// A content URI that another app can open a file of this app through.
    /// </summary>
    public static Android.Net.Uri ContentUri(AndroidDevice device, string path) =>
        Android.Net.Uri.Parse($"content://{device.Manifest.Package}.fileProvider/root{Path.GetFullPath(path)}");

    public static Intent Chooser(Intent target, string title) =>
        new Intent(Intent.ActionChooser).PutExtra("android.intent.extra.INTENT", target).PutExtra("android.intent.extra.TITLE", title);
}

/// <summary>
/// An Essentials API as one app process sees it: each call goes to the implementation of the
/// phone whose process the calling code belongs to, so a process that has ended keeps to its own
/// phone and its files.
/// </summary>
internal class ProcessRouter<T> : DispatchProxy where T : class
{
    public static T Create() => DispatchProxy.Create<T, ProcessRouter<T>>();

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        try
        {
            return targetMethod.Invoke(UiThread.Current.Device.Essentials[typeof(T)], args);
        }
        catch (TargetInvocationException exception)
        {
            ExceptionDispatchInfo.Throw(exception.InnerException);
            throw;
        }
    }
}

/// <summary>
/// A JSON file under the data folder; it is written whole, through a temporary file.
/// </summary>
internal static class DataFile
{
    public static T Load<T>(string path) where T : new() =>
        File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();

    public static void Save<T>(string path, T value)
    {
        var temporary = path + ".tmp";
        File.WriteAllText(temporary, JsonSerializer.Serialize(value));
        File.Move(temporary, path, overwrite: true);
    }
}

/// <summary>
/// Shared preferences: one store per shared name ("" for the app's default), values kept as
/// invariant text and read back as the type asked for.
/// </summary>
internal sealed class DevicePreferences : IPreferences
{
    private static readonly Type[] SupportedTypes =
        [typeof(string), typeof(int), typeof(bool), typeof(long), typeof(double), typeof(float), typeof(DateTime), typeof(DateTimeOffset)];

    private readonly string _path;
    private readonly Dictionary<string, Dictionary<string, string>> _stores;

    public DevicePreferences(string path)
    {
        _path = path;
        _stores = DataFile.Load<Dictionary<string, Dictionary<string, string>>>(path);
    }

    public bool ContainsKey(string key, string sharedName)
    {
        lock (_stores)
        {
            return Store(sharedName).ContainsKey(key);
        }
    }

    public void Remove(string key, string sharedName)
    {
        lock (_stores)
        {
            Store(sharedName).Remove(key);
            DataFile.Save(_path, _stores);
        }
    }

    public void Clear(string sharedName)
    {
        lock (_stores)
        {
            Store(sharedName).Clear();
            DataFile.Save(_path, _stores);
        }
    }

    public void Set<T>(string key, T value, string sharedName)
    {
        CheckSupported<T>();
        lock (_stores)
        {
            if (value is null)
            {
                Store(sharedName).Remove(key);
            }
            else
            {
                Store(sharedName)[key] = value switch
                {
                    DateTime dateTime => dateTime.ToBinary().ToString(CultureInfo.InvariantCulture),
                    DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("O", CultureInfo.InvariantCulture),
                    IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString(),
                };
            }

            DataFile.Save(_path, _stores);
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName)
    {
        CheckSupported<T>();
        string text;
        lock (_stores)
        {
            if (!Store(sharedName).TryGetValue(key, out text))
            {
                return defaultValue;
            }
        }

        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        object value = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
            : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        return (T)value;
    }

    private static void CheckSupported<T>()
    {
        if (!SupportedTypes.Contains(Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)))
        {
            throw new NotSupportedException($"Value type {typeof(T).Name} is not supported by Preferences.");
        }
    }

    private Dictionary<string, string> Store(string sharedName)
    {
        if (!_stores.TryGetValue(sharedName ?? string.Empty, out var store))
        {
            _stores[sharedName ?? string.Empty] = store = new Dictionary<string, string>();
        }

        return store;
    }
}

/// <summary>
/// Keys and values are written unencrypted to a JSON file, where MAUI on Android encrypts them with
/// a key held in the Android keystore.
/// </summary>
internal sealed class DeviceSecureStorage : ISecureStorage
{
    private readonly string _path;
    private readonly Dictionary<string, string> _values;

    public DeviceSecureStorage(string path)
    {
        _path = path;
        _values = DataFile.Load<Dictionary<string, string>>(path);
    }

    public Task<string> GetAsync(string key)
    {
        lock (_values)
        {
            return Task.FromResult(_values.GetValueOrDefault(key));
        }
    }

    public Task SetAsync(string key, string value)
    {
        ArgumentNullException.ThrowIfNull(value);
        lock (_values)
        {
            _values[key] = value;
            DataFile.Save(_path, _values);
        }

        return Task.CompletedTask;
    }

    public bool Remove(string key)
    {
        lock (_values)
        {
            var removed = _values.Remove(key);
            DataFile.Save(_path, _values);
            return removed;
        }
    }

    public void RemoveAll()
    {
        lock (_values)
        {
            _values.Clear();
            DataFile.Save(_path, _values);
        }
    }
}

/// <summary>
/// The app's folders are its context's files and cache folders; its package files are read
/// from the package folder.
/// </summary>
internal sealed class DeviceFileSystem(AndroidDevice device) : IFileSystem
{
    public string AppDataDirectory => device.Folder("files").AbsolutePath;

    public string CacheDirectory => device.Folder("cache").AbsolutePath;

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(PackagePath(filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(PackagePath(filename)));

    private string PackagePath(string filename) =>
        Path.Combine(device.PackageFolder, filename.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar));
}

/// <summary>
/// The device's network: Wi-Fi with internet until a run switches it off. A change is told on
/// the UI thread, as Android's connectivity broadcast is.
/// </summary>
internal sealed class DeviceConnectivity : IConnectivity
{
    private bool _online = true;

    public NetworkAccess NetworkAccess => _online ? NetworkAccess.Internet : NetworkAccess.None;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => _online ? [ConnectionProfile.WiFi] : [];

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

    public bool IsOnline => _online;

    public void SetOnline(bool online)
    {
        if (_online == online)
        {
            return;
        }

        _online = online;
        var args = new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles);
        MainThread.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(this, args));
    }
}

internal sealed class DeviceInformation : IDeviceInfo
{
    public string Model => Android.OS.Build.Model;
    public string Manufacturer => Android.OS.Build.Manufacturer;
    public string Name => Android.OS.Build.Model;
    public string VersionString => Android.OS.Build.VERSION.Release;
    public Version Version => new(int.Parse(VersionString, CultureInfo.InvariantCulture), 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    /// <summary>
    /// Always Phone in this stub, where MAUI works the idiom out from the device's configuration.
    /// </summary>
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    /// <summary>
    /// Always Virtual in this stub, where MAUI tells an emulator from a physical device.
    /// </summary>
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>
/// A phone screen of 1080 by 2400 pixels at density 2.75, upright; it never changes.
/// </summary>
internal sealed class DeviceScreen : IDeviceDisplay
{
    /// <summary>
    /// Only keeps the value in this stub, where MAUI sets the window's keep-screen-on flag.
    /// </summary>
    public bool KeepScreenOn { get; set; }

    public DisplayInfo MainDisplayInfo { get; } = new(1080, 2400, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

#pragma warning disable CS0067 // the screen never changes, so this is never raised
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
#pragma warning restore CS0067
}

/// <summary>
/// The app's identity from its manifest; the theme is the device's.
/// </summary>
internal sealed class DeviceAppInfo(AndroidDevice device) : IAppInfo
{
    public string PackageName => device.Manifest.Package;
    public string Name => device.Manifest.Label;
    public string VersionString => device.Manifest.VersionName;
    public Version Version => Version.Parse(VersionString);
    public string BuildString => device.Manifest.VersionCode;
    public AppTheme RequestedTheme => device.IsDarkTheme ? AppTheme.Dark : AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    /// <summary>
    /// Fixed in this stub, where MAUI reads the layout direction from the app's current
    /// configuration.
    /// </summary>
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI() =>
        device.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + PackageName))
            .AddFlags(ActivityFlags.NewTask));
}

/// <summary>
/// Opens a URI in the app the device has for its scheme; a scheme with no app is not opened.
/// </summary>
internal sealed class DeviceLauncher(AndroidDevice device) : ILauncher
{
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(device.HandledSchemes.Contains(uri.Scheme));

    public async Task<bool> OpenAsync(Uri uri)
    {
        if (!await CanOpenAsync(uri))
        {
            return false;
        }

        device.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri)).AddFlags(ActivityFlags.NewTask));
        return true;
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        var view = new Intent(Intent.ActionView)
            .SetDataAndType(EssentialsHooks.ContentUri(device, request.File.FullPath), request.File.ContentType)
            .AddFlags(ActivityFlags.GrantReadUriPermission);
        device.StartActivity(EssentialsHooks.Chooser(view, request.Title).AddFlags(ActivityFlags.NewTask));
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}

internal sealed class DeviceBrowser(AndroidDevice device) : IBrowser
{
    /// <summary>
    /// The launch options are ignored, and the URI always goes to a plain view intent, where MAUI
    /// opens a Custom Tab for the system-preferred launch mode.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        device.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri)).AddFlags(ActivityFlags.NewTask));
        return Task.FromResult(true);
    }
}

internal sealed class DeviceEmail(AndroidDevice device) : IEmail
{
    public bool IsComposeSupported => device.HandledSchemes.Contains("mailto");

    public Task ComposeAsync(EmailMessage message)
    {
        if (!IsComposeSupported)
        {
            throw new FeatureNotSupportedException("No e-mail app is installed.");
        }

        var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:"))
            .PutExtra("android.intent.extra.EMAIL", message?.To?.ToArray() ?? [])
            .PutExtra("android.intent.extra.CC", message?.Cc?.ToArray() ?? [])
            .PutExtra("android.intent.extra.BCC", message?.Bcc?.ToArray() ?? [])
            .PutExtra("android.intent.extra.SUBJECT", message?.Subject ?? string.Empty)
            .PutExtra("android.intent.extra.TEXT", message?.Body ?? string.Empty)
            .PutExtra("android.intent.extra.STREAM",
                message?.Attachments?.Select(file => EssentialsHooks.ContentUri(device, file.FullPath).ToString()).ToArray() ?? []);
        device.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
        return Task.CompletedTask;
    }
}

internal sealed class DevicePhoneDialer(AndroidDevice device) : IPhoneDialer
{
    public bool IsSupported => device.HandledSchemes.Contains("tel");

    public void Open(string number)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(number);
        if (!IsSupported)
        {
            throw new FeatureNotSupportedException("No dialer is installed.");
        }

        device.StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number)).AddFlags(ActivityFlags.NewTask));
    }
}

internal sealed class DeviceSms(AndroidDevice device) : ISms
{
    public bool IsComposeSupported => device.HandledSchemes.Contains("smsto");

    public Task ComposeAsync(SmsMessage message)
    {
        if (!IsComposeSupported)
        {
            throw new FeatureNotSupportedException("No messaging app is installed.");
        }

        var recipients = string.Join(";", message?.Recipients ?? []);
        device.StartActivity(new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("smsto:" + recipients))
            .PutExtra("sms_body", message?.Body ?? string.Empty)
            .AddFlags(ActivityFlags.NewTask));
        return Task.CompletedTask;
    }
}

/// <summary>
/// Shares through Android's chooser.
/// </summary>
internal sealed class DeviceShare(AndroidDevice device) : IShare
{
    public Task RequestAsync(ShareTextRequest request)
    {
        var text = string.Join(Environment.NewLine, new[] { request.Text, request.Uri }.Where(part => !string.IsNullOrEmpty(part)));
        var send = new Intent(Intent.ActionSend)
            .SetDataAndType(null, "text/plain")
            .PutExtra("android.intent.extra.TEXT", text)
            .PutExtra("android.intent.extra.SUBJECT", request.Subject ?? string.Empty);
        return Start(send, request.Title);
    }

    public Task RequestAsync(ShareFileRequest request) =>
        RequestAsync(new ShareMultipleFilesRequest(request.Title, [request.File]));

    public Task RequestAsync(ShareMultipleFilesRequest request)
    {
        var send = new Intent(Intent.ActionSend)
            .SetDataAndType(null, request.Files.Count == 1 ? request.Files[0].ContentType : "*/*")
            .PutExtra("android.intent.extra.STREAM", request.Files.Select(file => EssentialsHooks.ContentUri(device, file.FullPath).ToString()).ToArray())
            .AddFlags(ActivityFlags.GrantReadUriPermission);
        return Start(send, request.Title);
    }

    private Task Start(Intent send, string title)
    {
        device.StartActivity(EssentialsHooks.Chooser(send, title).AddFlags(ActivityFlags.NewTask));
        return Task.CompletedTask;
    }
}

internal sealed class DeviceVibration(AndroidDevice device) : IVibration
{
    public bool IsSupported => true;

    public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

    public void Vibrate(TimeSpan duration) => device.Vibrate(duration);

    public void Cancel() => device.Vibrate(TimeSpan.Zero);
}
