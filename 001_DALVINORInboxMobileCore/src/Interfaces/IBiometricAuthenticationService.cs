/*
 * Declares an async biometric check that returns an outcome code, and an async availability query.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IBiometricAuthenticationService
    {
        Task<BiometricAuthenticationResult> AuthenticateAsync();

        Task<bool> IsBiometricAvailableAsync();
    }
}
