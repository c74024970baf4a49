// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served): App Center's start with
// its services; nothing is sent anywhere.
using System.Collections.Concurrent;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly ConcurrentDictionary<Type, bool> _startedServices = new();

        /// <summary>
        /// The app secret for Android, taken from the "platform=secret;" list given to Start.
        /// </summary>
        public static string AppSecret { get; private set; }

        public static bool IsStarted(Type service) => _startedServices.ContainsKey(service);

        /// <summary>
        /// Keeps the Android entry of <paramref name="appSecret"/> and marks the services started.
        /// The stand-in sends no analytics or crash reports.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(entry => entry.Split('=', 2))
                .Where(pair => pair.Length == 2 && pair[0].Equals("android", StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1])
                .FirstOrDefault() ?? appSecret;
            foreach (var service in services)
            {
                _startedServices[service] = true;
            }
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
