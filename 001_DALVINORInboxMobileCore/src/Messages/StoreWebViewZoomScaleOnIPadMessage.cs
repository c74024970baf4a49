/*
 * Carries no data; only the message's arrival matters to receivers.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class StoreWebViewZoomScaleOnIPadMessage : IWeakReferenceMessage
    {
    }
}
