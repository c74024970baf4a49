/*
 * Starts App Center with one configuration string that joins the Android and iOS app identifiers
 * as "android=...;ios=...;", and enables the Analytics and Crashes services.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices
{
    public class AppCenterConfig
    {
        static string iOSAppId = "<ios-app-center-secret>";
        static string AndroidAppId = "<android-app-center-secret>";

        public static void Configure()
        {
            AppCenter.Start($"android={AndroidAppId};" +
                            $"ios={iOSAppId};",
                            typeof(Analytics), typeof(Crashes));
        }
    }
}
