/*
 * Holds the text labels for the app's screens, settings pages, wizard steps and menu actions as
 * string constants. Because they are const, each value is copied into the calling code when it is
 * compiled, so changing one takes effect only after callers are rebuilt. Any equality check on
 * them is exact text, including case and spacing.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public static class ApplicationsList
    {
        public const string DASHBOARD = "Dashboard";
        public const string SENTINEL_APP = "Sentinel";
        public const string SENTINEL_ADMIN_APP = "Sentinel Admin";
        public const string INBOX_APP = "Inbox";
        public const string TASK_APP = "Task";
        public const string TRIPINFO_APP = "Trip Info";
        public const string RESERVE_APP = "Reserve";
        public const string SABRE_APP = "Sabre";
        /// <summary>
        /// The value is "Commute Info", while DALVINORWebsiteTitles.COMMUTER_INFO is "Commuter
        /// Info", so the two never compare equal.
        /// </summary>
        public const string COMMUTERINFO_APP = "Commute Info";
        public const string LOGBOOK_APP = "Logbook";
        public const string MYOPENTIME_APP = "My Open Time";
        public const string SETTINGS = "Settings";
		public const string PROFILE = "Profile";
		public const string FAQ = "FAQ";
		public const string LOGOUT = "Log Out";
		public const string LOGIN = "Login";
		/// <summary>
		/// Only the first word is capitalised here and in several entries below, so an ordinal
		/// comparison with "Privacy Policy" would not match.
		/// </summary>
		public const string PRIVACY_POLICY = "Privacy policy";
        /// <summary>
        /// Same text as TRIPINFO_APP, so a string comparison cannot tell the two apart, and a
        /// switch that uses both as case labels does not compile.
        /// </summary>
        public const string MY_TRIP_INFO = "Trip Info";
		public const string FEEDBACK = "Feedback";
		public const string DALVINOR_WEBSITE = "DALVINOR Website";
		public const string EXTERNAL_LINKS = "External Links";
		public const string ABOUT_APP = "About App";
		public const string WIZARD_WELCOME = "Welcome";
		public const string WIZARD_PREFERENCES = "Preferences";
		public const string WIZARD_NOTIFICATION_SETTINGS = "Notification Settings";
		public const string WIZARD_AUTHENTICATION_SETTINGS = "Authentication settings";
		public const string THEME = "Theme";
		public const string TEXT_ICON_SIZES = "Text and icon sizes";
		public const string SABRE_PASSWORD = "Sabre password";
		public const string PAPYRUS = "Papyrus";
		public const string CONTACT_LIST = "Contact List";
		public const string REPORTS_AND_DEBRIEFS = "Reports/Debriefs";
		public const string RES_PASSWORD = "RES password";
        public const string MYOT_APP = "MyOT";
        public const string TRIPS_APP = "Trips";
        public const string TRIPS_MARKETPLACE_APP = "Trips Marketplace";
    }

}
