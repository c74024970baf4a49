using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when external notifications filter are changed.
	/// </summary>
	public class ExternalFilterChangesMessage : IWeakReferenceMessage
    {
    }
}
