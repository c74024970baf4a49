/*
 * Holds image paths for the side menu and the navigation bar. The menu icons under
 * /images/mainnavmenu/ name their .svg file, while ALT_APP_ICON and the status icons carry no
 * extension, like the dashboard paths in AppIcons.
 */
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public class SideMenuIcons
    {
        public const string DALVINOR_LOGO_ICON = "/images/mainnavmenu/dalvinor_logo_dark.svg";
        public const string MENU_ICON = "/images/mainnavmenu/apps.svg";
        public const string MENU_CLOSE_ICON = "/images/mainnavmenu/close_white.svg";
        public const string SHEVRON_LEFT_ICON = "/images/mainnavmenu/shevron_left_dark.svg";
        public const string INBOX_ICON = "/images/mainnavmenu/bell_light_icon.svg";
        public const string INBOX_ICON_UNREAD = "/images/mainnavmenu/bell_unread_icon.svg";
        public const string EDIT_ICON = "/images/mainnavmenu/edit.svg";
        public const string SETTINGS_ICON = "/images/mainnavmenu/settings_icon.svg";
        /// <summary>
        /// Kept under /images/dashboard/ rather than the menu folder used by the icons above.
        /// </summary>
        public const string ALT_APP_ICON = "/images/dashboard/app_alt_icon";

        /// <summary>
        /// Seven nav bar status icons that share the status_ file prefix and, unlike the menu icons
        /// above, have no .svg extension.
        /// </summary>
        public const string NAV_BAR_STATUS_ALERT_ICON = "/images/mainnavmenu/status_alert";
        public const string NAV_BAR_STATUS_CRITICAL_ICON = "/images/mainnavmenu/status_critical";
        public const string NAV_BAR_STATUS_DELAY_ICON = "/images/mainnavmenu/status_delay";
        public const string NAV_BAR_STATUS_WARNING_ICON = "/images/mainnavmenu/status_warning";
        public const string NAV_BAR_STATUS_OFFLINE_ICON = "/images/mainnavmenu/status_offline";
        public const string NAV_BAR_STATUS_NORMAL_OPERATIONS_ICON = "/images/mainnavmenu/status_normal_operations";
        public const string NAV_BAR_STATUS_ANNOUNSMENT_INFO_ICON = "/images/mainnavmenu/status_announsment_info";
    }
}
