/*
 * Carries no data; subscribers act on the message's arrival alone.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class CloseModalWindowMessage : IWeakReferenceMessage
    {
    }
}
