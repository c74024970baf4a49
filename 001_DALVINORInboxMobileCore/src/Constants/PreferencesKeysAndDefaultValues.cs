/*
 * Pairs the string keys under which settings live in device preferences with the values to fall
 * back on when a key holds nothing yet. The pairing is by name only, and keys without a paired
 * default leave the fallback to whoever reads them.
 */
using System;


namespace DALVINOR.Inbox.Mobile.Core.Constants
{
	/// <summary>
	/// Device preferences keys and default values.
	/// </summary>
	public static class PreferencesKeysAndDefaultValues
	{
		public const string USER_CONFIGURATION_KEY = "applicationPreferences";
		/// <summary>
		/// A JSON object, not a typed value: IsDark false, FontSize 1, PushNotificationSettings 1
		/// and the three LoggedInFrom flags false.
		/// </summary>
		public const string DEFAULT_USER_CONFIGURATION_VALUE = "{\"IsDark\":false,\"FontSize\":1,\"PushNotificationSettings\":1,\"LoggedInFromSentinel\":false,\"LoggedInFromDalvinorMobile\":false,\"LoggedInFromCommuteInfo\":false}";

		public const string FIRST_LAUNCH_KEY = "isFirstTimeLaunch";
		/// <summary>
		/// Defaults to true, so a device with nothing stored counts as being on its first launch.
		/// </summary>
		public const bool DEFAULT_FIRST_LAUNCH_VALUE = true;

		public const string USER_ABBREVIATION_KEY = "userAbbreviation";
		public const string USER_FIRSTNAME_KEY = "userFirstName";
		public const string USER_LASTNAME_KEY = "userLastName";
		public const string USER_EMPLOYEE_ID_KEY = "000000";
		public const string USER_BASE_KEY = "userBase";
		public const string SELECTED_FILTERS_KEY = "selectedFilters";
		public const string SELECTED_CATEGORY_SUB_FILTER_KEY = "selectedCategorySubFilter";
		public const string SELECTED_DATE_SUB_FILTER_KEY = "selectedDateSubFilter";

		/// <summary>
		/// Defaults for the name keys above; there is no default here for the last-name,
		/// employee-id or base keys.
		/// </summary>
		public const string DEFAULT_USER_ABBREVIATION_VALUE = "FJ";
		public const string DEFAULT_USER_FIRSTNAME_VALUE = "FirstName";
		public const string DEFAULT_FILTER_VALUE = "";
		public const string DEFAULT_CATEGORY_SUB_FILTER_VALUE = "";
		/// <summary>
		/// An int default of 0, unlike the string defaults around it.
		/// </summary>
		public const int DEFAULT_DATE_SUB_FILTER_VALUE = 0;

		public const string TAPPED_PUSH_NOTIFICATION_ID = "pushNotificationId";
		public const string DEFAULT_PUSH_NOTIFICATION_ID = "";

		public const string FORCE_LOGIN = "forceLogin";
		public const bool DEFAULT_FORCE_LOGIN = false;

		/// <summary>
		/// The key text, spelling included, is what is stored on the device; changing it leaves
		/// values saved under the old text unread.
		/// </summary>
		public const string LAST_SEEN_IMPORTANT_NOTIFICATION_TIME_KEY = "lastSeenImpotantNotificationTime";
		/// <summary>
		/// DateTime can't be const in C#, so this default is a static field; MinValue sorts before
		/// any real timestamp.
		/// </summary>
		public static DateTime DEFAULT_LAST_SEEN_IMPORTANT_NOTIFICATION_TIME = DateTime.MinValue;

		/// <summary>
		/// These three flags have no default constant here, so each read supplies its own.
		/// </summary>
		public const string IS_BIO_AUTH_ENABLE_KEY = "isBioEnabled";
		public const string IS_PINCODE_ENABLE_KEY = "isPinCodeEnabled";
		public const string IS_LOGGED_IN_KEY = "isLoggedIn";

		public const string IS_APP_SUPPORTED_KEY = "isAppSupported";
		public const string FORCED_UPDATED_DATE_KEY = "forcedUpdatedDate";
		/// <summary>
		/// A device with no stored value counts as supported.
		/// </summary>
		public const bool DEFAULT_IS_APP_SUPPORTED_VALUE = true;

		public const string ALL_NOTIFICATION_CATEGORIES_KEY = "allNotificationCategories";
		public const string DEFAULT_ALL_NOTIFICATION_CATEGORIES = "";

		public const string LAST_TIME_APPLICATION_WAS_OPENED_KEY = "lastTimeApplicationWasOpened";
		public static DateTime DEFAULT_LAST_TIME_APPLICATION_WAS_OPENED = DateTime.MinValue;

		public const string PREVIOUS_APPLICATION_VERSION = "previousApplicationVersion";
		public const string DEFAULT_PREVIOUS_APPLICATION_VERSION = "";

		public const string LATEST_ENVIRONMENT = "latestEnvironment";
		public const string DEFAULT_LATEST_ENVIRONMENT_VALUE = "";

		/// <summary>
		/// The same rule applies here: keep the key text exactly as written, or values already
		/// saved under it are no longer found.
		/// </summary>
		public const string REFRESH_OFFLINE_NOTIFICATIONS_ON_DASHBOARD = "refreshOfflineNotificaitonsOnDashboard";

		public const string IS_PUSH_NOTIFICATION_GRANTED = "isPushNotificationGranted";
		public const string IS_PUSH_NOTIFICATION_FLOW_COMPLETED = "isPushNotificationFlowCompleted";

		public const string AUTHENTICATION_OPTIONS_KEY = "authenticationOptionsKey";

		public const string LAST_TIME_APPLICATION_WAS_CLOSED_KEY = "lastTimeApplicationWasClosed";

		public const string VISIBLE_APPLICATIONS_KEY = "visibleApplications";

		public const string SESSION_ID = "sessionId";

		public const string IS_FEATURE_POPUPS_ENABLED_KEY = "isFeaturePopupsEnabledKey";

		public const string HAS_RES_ACCOUNT_KEY = "hasRESAccount";
		public const string HAS_SABRE_ACCOUNT_KEY = "hasSABREAccount";

		public const string INSTALATION_ID_KEY = "instalationID";

		public const string USER_APPLICATIONS_KEY = "userApplications";

		/// <summary>
		/// The version suffix makes a separate key per version, so a flag set under one suffix is
		/// not seen under another.
		/// </summary>
		public const string USER_APPLICATIONS_REFRESHED_KEY_2_6_0 = "isUserApplicationsRefreshed_2_6_0";
		/// <summary>
		/// The 2_7_3 key below has no default of its own.
		/// </summary>
		public const bool DEFAULT_USER_APPLICATIONS_REFRESHED_VALUE = false;

		public const string USER_APPLICATIONS_REFRESHED_KEY_2_7_3 = "isUserApplicationsRefreshed_2_7_3";

		public const string USER_CONFIGURATION_REFRESHED_KEY_2_6_0 = "isUserConfigurationRefreshed_2_6_0";
		public const bool DEFAULT_USER_CONFIGURATION_REFRESHED_VALUE = false;

		public const string USER_BETA_TESTER_KEY = "isUserBetaTester";
		public const bool DEFAULT_USER_BETA_TESTER_VALUE = false;

		public const string TRIP_INFO_LOADED_KEY = "isTripInfoLoaded";
		public const bool TRIP_INFO_LOADED_VALUE = false;

		public const string OFFLINE_APPS_LOADED_KEY = "isOfflineAppsLoaded";
		/// <summary>
		/// Null, unlike the empty-string defaults elsewhere in this class.
		/// </summary>
		public const string OFFLINE_APPS_LOADED_VALUE = null;

		public const string NEED_SABRE_RESET_KEY = "needSABREReset";
		public const bool DEFAULT_NEED_SABRE_RESET_VALUE = false;

		public const string CONTACT_LIST_LAST_NAT_LIST_PULL_DATE = "lastNatListDate";
		public const string CONTACT_LIST_LAST_HOTLINE_LIST_PULL_DATE = "lastHotlineDate";

		public const string CONTACT_LIST_LAST_VERSION_NUMBER_WHEN_OPENED = "lastVersionNumberWhenOpened";
		/// <summary>
		/// A three-part version string of zeros.
		/// </summary>
		public const string DEFAULT_CONTACT_LIST_LAST_VERSION_NUMBER_WHEN_OPENED = "0.0.0";

		public const string FILE_LOGGER_CONFIGURTION_KEY = "fileLoggerConfiguration";
	}
}
