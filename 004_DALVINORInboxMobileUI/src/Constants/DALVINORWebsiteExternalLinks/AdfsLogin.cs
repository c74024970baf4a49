/*
 * Collects the pieces used to build JavaScript that fills in and submits web login forms: element
 * ids, small script fragments, host and path parts, and conditional templates. Scripts are made by
 * joining these pieces. For example, string.Format(JS_ELEMENT_BY_ID,
 * JS_DALVINOR_ADFS_LOGIN_BUTTON) + JS_CLICK gives
 * document.getElementById('submitButton').click();.
 */
using System.Text.Json.Serialization;

namespace DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks
{
	public static class ADFSLogin
	{
		public const string SECURE_PROTOCOL = "https://";
		public const string ADFS_LOGIN_PAGE = "idpinitiatedsignon";
		public const string ADFS_THE_LINE_LOGIN_PAGE = "authhandler";
		public const string DALVINOR_APPS_SUFFIX = "crewunion.example";
		public const string KCM_URL_PART = "knowncrewmember";
		public const string ADFS_PATH = "/adfs/";
		public const string VOLUNTEER_APPLICATION_URL_PART = "volunteer.crewunion.example";
		/// <summary>
		/// A self-invoking function that sets target to _self on every anchor present when it runs,
		/// so those links open in the same view. Anchors added to the page later are not changed.
		/// </summary>
		public const string JS_CHANGE_LINK_TAG = "(function() {\r\n\t\t\t\t\t\tvar links = document.getElementsByTagName('a');\r\n\t\t\t\t\t\tfor (var i = 0; i < links.length; i++)\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\tlinks[i].setAttribute('target', '_self');\r\n\t\t\t\t\t\t}})()";


		/// <summary>
		/// Composite format templates: {{ and }} produce literal braces and {0} takes the
		/// statements to guard. For example, string.Format(JS_ADFS_SABRE_IF_STATEMENT, "x();")
		/// gives if(document.getElementById('errorText').innerHTML.length === 0){x();}.
		/// </summary>
		public const string JS_TASC_IF_STATEMENT = "if(document.getElementById('cph_main_RegularExpressionValidator1').style.display === 'none'\r\n                                                 &&  document.getElementById('cph_main_RequiredFieldValidator2').style.display === 'none'\r\n                                                 && !document.getElementById('cph_main_warning')){{{0}}}";
		public const string JS_SABRE_IF_STATEMENT = "if(document.getElementById('ctl00_MainContent_lbLoginStatus').innerHTML.length === 0){{{0}}}";
		public const string JS_ADFS_SABRE_IF_STATEMENT = "if(document.getElementById('errorText').innerHTML.length === 0){{{0}}}";

		public const string JS_TASC_DESC_USER_NAME_INPUT = "cph_main_DecsUserIdTextBox";
		public const string JS_TASC_DESC_PASSWORD_INPUT = "DecsPwdTextBox";
		public const string JS_TASC_DESC_LOGIN_BUTTON = "cph_main_DecsLogInButton";

        public const string JS_TASC_RES_USER_NAME_INPUT = "cph_main_RESUserIdTextBox";
        public const string JS_TASC_RES_PASSWORD_INPUT = "RESPwdTextBox";
        public const string JS_TASC_RES_LOGIN_BUTTON = "cph_main_RESLogInButton";

        public const string JS_INBOX_REFRESH = "document.getElementById('refreshInbox').click();";

		public const string JS_DALVINOR_USER_NAME_INPUT = "ctl00_MainContent_tbUser";
		public const string JS_DALVINOR_ADFS_USER_NAME_INPUT = "userNameInput";
		public const string JS_DALVINOR_PASSWORD_INPUT = "ctl00_MainContent_tbPassword";
		public const string JS_DALVINOR_ADFS_PASSWORD_INPUT = "passwordInput";
		public const string JS_DALVINOR_REMEMBER_CHECKBOX = "kmsiInput";
		public const string JS_DALVINOR_LOGIN_BUTTON = "ctl00_MainContent_Button1";
		public const string JS_DALVINOR_ADFS_LOGIN_BUTTON = "submitButton";
		
		public const string JS_TRC_USER_NAME_INPUT = "sabre_username";
		public const string JS_TRC_PASSWORD_INPUT = "sabre_password";
		public const string JS_TRC_LOGIN_BUTTON = "sabre_login_submit";
		
		/// <summary>
		/// Written as a prefix for the member fragments that follow. JS_ELEMENT_BY_ID and
		/// JS_VALUE_EQUALS need string.Format, while JS_CLICK, JS_CHECKBOX_CHECK and
		/// JS_ENABLE_ELEMENT are plain suffixes that are appended as they are.
		/// </summary>
		public const string JS_ELEMENT_BY_ID = "document.getElementById('{0}')";
		public const string JS_CLICK = ".click();";
		public const string JS_VALUE_EQUALS = ".value = '{0}';";
		public const string JS_CHECKBOX_CHECK = ".checked = true;";
		public const string JS_ENABLE_ELEMENT = ".disabled = false;";

		/// <summary>
		/// These fields are mutable and null until assigned at runtime. Concatenating a null string
		/// in C# adds nothing, so a URL built before they are set silently loses this part.
		/// </summary>
		public static string TASC_OLD_URL;
		public const string TASC_DECS_LOGIN_PATH = "/Sabre/Decs.aspx";
		/// <summary>
		/// Holds the same path as TASC_DECS_LOGIN_PATH.
		/// </summary>
		public const string SABRE_PROFILE_PATH = "/Sabre/Decs.aspx";
		public static string RESERVE_PATH; 
		public const string TASC_RES_LOGIN_PATH = "/Sabre/ResLogin.aspx";
		public const string TASC_COMMUTER_SITE_PATH = "/Sabre/QuickFltMobile.aspx";
	}
}
