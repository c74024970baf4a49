using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when need to apply notification sound to latest push notification.
    /// </summary>
    public class ApplyNotificationSoundMessage : IWeakReferenceMessage
    {
    }
}
