// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served): App Center's start with
// its services; nothing is sent anywhere.

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Starts App Center with its services; the stand-in sends no analytics or crash reports.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// App Center's analytics service, named in AppCenter.Start.
    /// </summary>
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// App Center's crash-reporting service, named in AppCenter.Start.
    /// </summary>
    public static class Crashes
    {
    }
}
