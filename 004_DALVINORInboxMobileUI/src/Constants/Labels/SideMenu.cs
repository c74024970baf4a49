/*
 * Text labels and layout sizes for the side menu and the navigation bar.
 */
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.UI.Constants.Labels
{
    public class SideMenu
    {
        public const string APPS_MENU_TITLE = "APPS";
        public const string MANAGE_APPS_BUTTON_TITLE = "";
        public const string PERSONAL_MENU_TITLE = "PERSONAL";
        public const string WEBSITE_EXTERNAL_LINKS_MENU_TITLE = "WEBSITE AND EXTERNAL LINKS";
        /// <summary>
        /// Nav bar heights: 64 is the base, with a larger 72 and a smaller 52.
        /// </summary>
        public const double NAV_BAR_BASE_HEIGHT = 64;
        public const double NAV_BAR_LARGE_HEIGHT = 72;
        public const double NAV_BAR_SMALL_HEIGHT = 52;
        public const double ITEM_FONT_SIZE = 16;
        public const double ICON_SIZE = 24;
        /// <summary>
        /// The safe-area gaps and model-number thresholds each come as a standard and a pro-model
        /// pair.
        /// </summary>
        public const int SAFE_AREA_STATUS_BAR_BOTTOM_GAP = 5;
        public const int SAFE_AREA_STATUS_BAR_BOTTOM_GAP_PRO_MODEL = 18;
        public const int MINIMUM_MODEL_NUMBER_FOR_SAFE_AREA_TOP_GAP = 15;
        public const int MINIMUM_MODEL_NUMBER_FOR_SAFE_AREA_TOP_GAP_PRO_MODEL = 17;
    }
}
