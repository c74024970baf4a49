/*
 * Sends any class implementing IWeakReferenceMessage on the shared default WeakReferenceMessenger,
 * which calls the currently registered recipients synchronously.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;

public class WeakReferenceMessengerWrapper : IWeakReferenceMessengerWrapper
{
    public void SendMessage<T>(T message) where T : class, IWeakReferenceMessage
    {
        WeakReferenceMessenger.Default.Send(message);
    }
}
