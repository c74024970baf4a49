/*
 * Android application entry point; it builds the MAUI app and its service container through
 * MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;

#nullable disable
namespace DALVINOR.Inbox.Mobile.UI
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
