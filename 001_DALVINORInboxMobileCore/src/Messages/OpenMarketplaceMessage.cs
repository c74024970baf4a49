using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Occurs when marketplace page is opened.
    /// </summary>
    public class OpenMarketplaceMessage : IWeakReferenceMessage
    {
    }
}
