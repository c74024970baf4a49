/*
 * Datasync row for table "applications" describing one launchable application. It holds string
 * settings that default to empty, integer ordering and group, display and behaviour flags, and how
 * the app opens, chosen from ApplicationBrowserType.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("applications")]
    public class DataSyncUserApplicationDto : DatasyncClientData
    {
        public string Name { get; set; } = string.Empty;
        public string RedirectUrl { get; set; } = string.Empty;
        public string LightModeIconUrl { get; set; } = string.Empty;
        public string DarkModeIconUrl { get; set; } = string.Empty;

        public string NavBarCSSClass { get; set; } = string.Empty;

        public string CustomUrl { get; set; } = string.Empty;
        public bool IsEnabled { get; set; }
        public int DefaultOrder { get; set; }
        public int DefaultGroupId { get; set; }
        public bool IsInBetaTesting { get; set; }
        public bool WorksOffline { get; set; }
        public bool ListensTheme { get; set; }
        public bool ListensFontSize { get; set; }
        public bool ShowNavBar { get; set; }
        public bool HasFixedSizeNavBar { get; set; }
        public bool ShowNavigationChevrons { get; set; }
        public bool EnableZoom { get; set; }
        public bool TakesAuthToken { get; set; }
        public bool IsReportOrDebrief { get; set; }
        public ApplicationBrowserType BrowserType { get; set; }
        /// <summary>
        /// An app is available when it is enabled, or when it is in beta testing and the user is a
        /// beta tester. The app named exactly "Sentinel Admin" also needs canReadOtherPilotsData.
        /// For example, a disabled beta app with a tester user gives true for any other name, but
        /// false for "Sentinel Admin" when canReadOtherPilotsData is false.
        /// </summary>
        public bool IsAvailableForUser(bool canReadOtherPilotsData, bool isBetaTester)
        {
            var result = IsEnabled || (IsInBetaTesting && isBetaTester);
            if (Name == "Sentinel Admin")
            {
                return result && canReadOtherPilotsData;
            }

            return result;
        }
    }

    /// <summary>
    /// Ways an application can be opened, stored in BrowserType.
    /// </summary>
    public enum ApplicationBrowserType
    {
        InApp,
        InAppWebView,
        InAppCustom,
        PopUpWebView,
        External
    }
}
