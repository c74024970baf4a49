/*
 * Carries the Decs password that the Decs login sends.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    public partial class DecsLoginRequest
    {
        public string? DecsPassword { get; set; }
    }
}
