/*
 * An empty message type; its arrival alone is the signal.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class InterruptSettingsSavingChangesMessage : IWeakReferenceMessage
    {
    }
}
