using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered to refresh the state of the component on the Inbox page.
	/// </summary>
	public class StateHasChangedMessage : IWeakReferenceMessage
    {
    }
}
