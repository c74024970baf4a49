using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the navigation is finished.
	/// </summary>
	public class NavigationFinishedMessage : IWeakReferenceMessage
    {
    } 
}
