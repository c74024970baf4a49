/*
 * Lists biometric check outcomes; Unknown is 0, so it is the default value.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    public enum BiometricAuthenticationResult
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }
}
