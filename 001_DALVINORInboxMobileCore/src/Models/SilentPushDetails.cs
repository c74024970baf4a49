/*
 * Names a silent push action and the device installation id it concerns.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class SilentPushDetails
    {
        public string ActionName { get; set; }
        public string InstallationId { get; set; }
    }
}
