/*
 * An empty message type whose arrival is its only content.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class DataSyncClientInitializedMessage : IWeakReferenceMessage
    {
    }
}
