/*
 * Pairs a push action name with the id of its notification.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class PushDetails
    {
        public string PushAction { get; set; }
        public string NotificationId { get; set; }
    }
}
