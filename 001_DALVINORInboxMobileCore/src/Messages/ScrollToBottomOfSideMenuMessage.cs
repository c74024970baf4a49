using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when we need to scroll to the bottom of side menu list.
    /// </summary>
    public class ScrollToBottomOfSideMenuMessage : IWeakReferenceMessage
    {
    }
}
