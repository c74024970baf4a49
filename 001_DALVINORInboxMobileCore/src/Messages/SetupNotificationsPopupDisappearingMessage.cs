using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message occurs when the Notification Setup Popup has been cleared.
    /// </summary>
    public class SetupNotificationsPopupDisappearingMessage : IWeakReferenceMessage
    {
    }
}
