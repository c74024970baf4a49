using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs when the user clicks on push notification.
	/// </summary>
	public class PushNotificationClickedMessage : IWeakReferenceMessage
    {
    }
}
