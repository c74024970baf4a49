/*
 * Carries one nullable element selector string, settable after construction.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class GetElementCoordinatesMessage : IWeakReferenceMessage
    {
        public string? ElementSelector { get; set; }
    }
}
