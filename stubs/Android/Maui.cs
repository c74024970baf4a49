// Stand-in for the Android-only part of .NET MAUI (Microsoft.Maui.Core, Controls and Essentials
// built for Android), which plain net10.0 MAUI lacks: the MAUI application and activity that run
// the app's MauiApp and its window (with the handlers of Handlers.cs), Essentials' Platform
// members, the colour conversion and the Frame renderer type.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui
{
    /// <summary>
    /// Builds the app's MauiApp when the process starts and holds its services and application.
    /// </summary>
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
            Current = this;
        }

        public static MauiApplication Current { get; private set; }

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate()
        {
            Services = CreateMauiApp().Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            Android.HostHandlers.AttachApplication(Application, Services);
            base.OnCreate();
        }
    }

    /// <summary>
    /// Creates the app's window when it is created, and tells the window of its lifecycle as MAUI
    /// does on Android: Created after OnPostCreate, Activated on OnResume, Deactivated on OnPause,
    /// Stopped on OnStop, Resumed on OnRestart and Destroying on OnDestroy.
    /// </summary>
    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private IWindow _window;

        protected internal override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var platformApplication = MauiApplication.Current;
            _window = platformApplication.Application.CreateWindow(new ActivationState(new MauiContext(platformApplication.Services)));
            Android.HostHandlers.AttachWebViews(_window, platformApplication.Application.Handler.MauiContext);
        }

        protected internal override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            _window.Created();
        }

        protected internal override void OnResume()
        {
            base.OnResume();
            _window.Activated();
        }

        protected internal override void OnPause()
        {
            base.OnPause();
            _window.Deactivated();
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            _window.Stopped();
        }

        protected internal override void OnRestart()
        {
            base.OnRestart();
            _window.Resumed();
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            _window.Destroying();
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>
    /// The Android members of Essentials' Platform, which plain net10.0 Essentials declares empty.
    /// </summary>
    public static class AndroidPlatformExtensions
    {
        extension(Platform)
        {
            public static Context AppContext => Android.App.Application.Context;

            public static Activity CurrentActivity => Android.AndroidHost.Device.CurrentActivity;

            /// <summary>
            /// Hands Essentials the answers to a permission request; the device keeps them with the
            /// request.
            /// </summary>
            public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
                Android.AndroidHost.Device.PermissionResultsSeen(requestCode, permissions, grantResults);
        }
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Microsoft.Maui.Graphics.Color self) =>
            new((byte)(byte.MaxValue * self.Red), (byte)(byte.MaxValue * self.Green), (byte)(byte.MaxValue * self.Blue), (byte)(byte.MaxValue * self.Alpha));
    }
}

namespace Microsoft.Maui.Controls.Handlers.Compatibility
{
    /// <summary>
    /// The native view of a Frame on Android.
    /// </summary>
    public class FrameRenderer : Android.Views.ViewGroup
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }
}
