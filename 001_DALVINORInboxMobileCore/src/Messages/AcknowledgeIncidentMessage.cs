/*
 * An immutable message carrying only the numeric id of an incident, set once in the constructor.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class AcknowledgeIncidentMessage : IWeakReferenceMessage
    {
        public int Id { get; }

        public AcknowledgeIncidentMessage(int id)
        {
            Id = id;
        }
    }
}
