/*
 * Holds fixed strings for the settings screens: uppercase section headers, button captions,
 * prompts for the category and priority selection lists, authentication options and an offline
 * alert message.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants.Labels
{
    /// <summary>
    /// Because these are const, each value is compiled into the code that references it, so
    /// changing a string here means rebuilding every assembly that uses it.
    /// </summary>
    public static class Settings
    {
        public const string PUSH_NOTIFICATIONS = "NOTIFICATIONS";
        public const string MANAGE_PUSH_NOTIFICATIONS_BUTTON_TEXT = "Manage notifications";
        public const string IN_APP_NOTIFICATIONS = "IN-APP NOTIFICATIONS";
        public const string MANAGE_CATEGORIES_BUTTON_TEXT = "Manage categories";
        public const string MANAGE_PRIORITIES_BUTTON_TEXT = "Manage priorities";
        public const string APPEARANCE = "APPEARANCE";
        public const string THEME_BUTTON_TEXT = "Theme";
        public const string FONT_SIZE_BUTTON_TEXT = "Text and icon sizes";
        public const string SELECT_NOTIFICATION_CATEGORIES_TO_RECEIVE = "Select the notification categories you want to receive";
        public const string SELECT_NOTIFICATIONS_CATEGORIES_TO_RECEIVE_AS_HIGH_PRIORITY = "Select the notifications you want to have as high priority ones";
        public const string PRIORITY_NOTIFICATIONS_TEXT = "High priority notification of non-selected categories will still be displayed as high.";
        public const string ALL_CHECKBOX_TEXT = "All";
        public const string SAVE_BUTTON_TEXT = "Save";
        public const string AUTHENTICATION_TEXT = "AUTHENTICATION";
        public const string AUTH_ALLOW_BIOMETRY_TEXT = "Allow biometry";
        public const string AUTH_SETUP_BIOMETRY_TEXT = "Setup biometry";
        /// <summary>
        /// Unlike the captions above, these three values are lowercase identifiers with underscores
        /// rather than sentences meant for display; keep their exact spelling when editing.
        /// </summary>
        public const string CHECK_BOX_LIGHT = "check_box_light";
        public const string CHECK_BOX_CHECKED_LIGHT = "check_box_checked_light";
        public const string CHECK_BOX_SWITCH_LIGHT = "check_box_switch_light";
        public const string OFFLINE_ALERT_MESSAGE = "Service currently unavailable. We’re working to restore it. Please try again later.";
    }
}
