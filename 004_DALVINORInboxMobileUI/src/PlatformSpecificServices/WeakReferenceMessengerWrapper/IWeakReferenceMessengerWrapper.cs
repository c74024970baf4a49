/*
 * Sends a message of any reference type implementing IWeakReferenceMessage, as the generic
 * constraint requires.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;

public interface IWeakReferenceMessengerWrapper
{
    public void SendMessage<T>(T message) where T : class, IWeakReferenceMessage;
}
