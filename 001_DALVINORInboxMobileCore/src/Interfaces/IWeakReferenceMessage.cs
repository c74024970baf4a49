namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Marks a message that is sent through the weak reference messenger.
    /// </summary>
    public interface IWeakReferenceMessage
    {
    }
}
