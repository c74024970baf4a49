/*
 * Carries the encoded Decs password that is sent for decrypting.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    public partial class DecryptDecsPasswordRequest
    {
        public string? EncodedDecsPassword { get; set; }
    }
}
