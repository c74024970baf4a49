using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the user presses the back button on a mobile page.
	/// </summary>
	public class MAUIPageBackButtonPressedMessage : IWeakReferenceMessage
    {
    }
}
