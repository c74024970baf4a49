/*
 * Per-user sign-in settings: the check delay, the authentication type, a stored PIN hash, and a
 * login-attempt counter that starts at five.
 */
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class AuthenticationOptions
    {
        public AuthenticationCheckDelay Delay { get; set; }

        public int RemainingLoginAttempts { get; set; } = 5;

        public AuthenticationType Type { get; set; }

        public string PinCodeHash { get; set; }
    }
}
