using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when we need to refresh the notifications list on the Inbox page.
	/// </summary>
	public class RefreshInboxNotificationsListMessage : IWeakReferenceMessage
    {
    }
}
