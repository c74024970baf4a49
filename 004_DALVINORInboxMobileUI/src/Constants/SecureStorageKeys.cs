/*
 * Key names for values kept in secure storage. Renaming a key leaves values already saved under
 * the old key unreachable.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants
{
	public static class SecureStorageKeys
	{
		public const string OAUTH_TOKEN_KEY = "oauth_token";
		public const string MSAL_AUTHENTICATION_RESULT_KEY = "msal_authentication_result";
		public const string USER_ACCOUNT_KEY = "DALVINOR_SessionId_63F6F97C-A628-4916-B284-DCB5C11802E9";
		public const string ENCRYPTED_SABRE_PASSWORD = "sabre-pass";
	}
}
