using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the unread notifications count is changed.
	/// </summary>
	public class CountOfUnreadNotificationsChangedMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// Nullable: null means no count was supplied, which differs from zero.
        /// </summary>
        public long? CountOfUnreadNotifications { get; set; }
    }
}
