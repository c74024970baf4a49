/*
 * Carries no data; receivers act on its arrival alone.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class ExternalLinksPageClosedMessage : IWeakReferenceMessage
    {
    }
}
