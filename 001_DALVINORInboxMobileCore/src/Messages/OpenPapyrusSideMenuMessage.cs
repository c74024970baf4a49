using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when we wont to open Papyrus side menu.
    /// </summary>
    public class OpenPapyrusSideMenuMessage : IWeakReferenceMessage
    {
    }
}
