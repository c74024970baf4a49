using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when we need to update the offline notifications tile.
    /// </summary>
    public class RefreshOfflineNotificationsMessage : IWeakReferenceMessage
    {
    }
}
