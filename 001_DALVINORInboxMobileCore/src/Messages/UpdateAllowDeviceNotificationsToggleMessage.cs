/*
 * An empty message type; subscribers act when it arrives.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class UpdateAllowDeviceNotificationsToggleMessage : IWeakReferenceMessage
    {
    }
}
