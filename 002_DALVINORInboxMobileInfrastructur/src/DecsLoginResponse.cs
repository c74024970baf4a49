/*
 * Carries the encrypted password that the Decs login answer returns.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    public partial class DecsLoginResponse
    {
        public string? EncryptedPassword { get; set; }
    }
}
