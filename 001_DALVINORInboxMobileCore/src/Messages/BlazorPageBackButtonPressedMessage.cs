using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the user presses the back button on a blazor page.
	/// </summary>
	public class BlazorPageBackButtonPressedMessage : IWeakReferenceMessage
    {
    }
}
