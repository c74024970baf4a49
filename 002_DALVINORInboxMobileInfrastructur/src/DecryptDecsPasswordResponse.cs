/*
 * Carries the decrypted Decs password that the API sends back.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    public partial class DecryptDecsPasswordResponse
    {
        public string? Password { get; set; }
    }
}
