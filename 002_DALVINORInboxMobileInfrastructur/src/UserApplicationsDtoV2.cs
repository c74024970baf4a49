/*
 * One application's ids, URLs, icons, ordering and display flags. The reference values are
 * nullable strings, and BrowserType is an enum from the offline sync models.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// One of the user's applications with its display settings, as the applications list sends it.
    /// </summary>
    public partial class UserApplicationsDtoV2
    {
        public string? Id { get; set; }

        public string? Name { get; set; }

        public string? RedirectUrl { get; set; }

        public string? CustomUrl { get; set; }

        public string? LightModeIconUrl { get; set; }

        public string? DarkModeIconUrl { get; set; }

        public string? NavBarCSSClass { get; set; }

        /// <summary>
        /// When the JSON leaves them out, value-type members such as this one get 0 or false, while
        /// the strings above get null.
        /// </summary>
        public int DefaultOrder { get; set; }

        public int DefaultGroupId { get; set; }

        public bool IsInBetaTesting { get; set; }

        public bool IsReportOrDebrief { get; set; }
        public bool WorksOffline { get; set; }

        public bool ListensTheme { get; set; }

        public bool ListensFontSize { get; set; }

        public bool ShowNavBar { get; set; }

        public bool HasFixedSizeNavBar { get; set; }

        public bool ShowNavigationChevrons { get; set; }

        public bool EnableZoom { get; set; }

        public bool TakesAuthToken { get; set; }

        /// <summary>
        /// ApplicationBrowserType comes from the OfflineDataSync.Models namespace, which is why the
        /// file imports it.
        /// </summary>
        public ApplicationBrowserType BrowserType { get; set; }
    }
}
