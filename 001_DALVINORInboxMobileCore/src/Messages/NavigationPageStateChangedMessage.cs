using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs when the page navigation has been changed.
	/// </summary>
	public class NavigationPageStateChangedMessage : IWeakReferenceMessage
    {
    }
}
