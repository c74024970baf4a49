using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when the user has unsaved changes on the Settings page and tries to leave that page.
    /// </summary>
    public class SaveChangesBeforeLeavingMessage : IWeakReferenceMessage
    {
    }
}
