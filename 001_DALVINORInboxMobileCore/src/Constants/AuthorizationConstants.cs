/*
 * Holds the authorization defaults: a five-minute check delay, a PIN length of 4 and 5 PIN login
 * attempts.
 */
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;

namespace DALVINOR.Inbox.Mobile.Core.Constants
{
	public class AuthorizationConstants
	{
		public const AuthenticationCheckDelay DEFAULT_AUTHORIZATION_CHECK_DELAY = AuthenticationCheckDelay.FiveMinutes;
		public const int PIN_CODE_LENGTH = 4;
		public const int PIN_CODE_LOGIN_ATTEMPTS = 5;
	}
}
