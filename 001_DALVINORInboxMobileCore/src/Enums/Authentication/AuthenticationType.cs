/*
 * Lists the sign-in methods: none, biometry or a PIN code.
 */
namespace DALVINOR.Inbox.Mobile.Core.Enums.Authentication
{
    public enum AuthenticationType
    {
        None,
        Biometry,
        PinCode
    }
}
