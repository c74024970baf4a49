using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when we need to refresh navigation bar.
    /// </summary>
    public class RefreshPapyrusNavigationBarMessage : IWeakReferenceMessage
    {
    }
}
