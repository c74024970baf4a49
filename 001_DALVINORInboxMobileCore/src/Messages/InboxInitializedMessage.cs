using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs when the Inbox page initialized.
	/// </summary>
	public class InboxInitializedMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// May be null when the sender does not set a route.
        /// </summary>
        public string? CurrentRoute { get; set; }       
    }
}
