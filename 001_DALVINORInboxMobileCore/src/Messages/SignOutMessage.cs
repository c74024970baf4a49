using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when the user is trying to logout.
    /// </summary>
    public class SignOutMessage : IWeakReferenceMessage
    {
    }
}
