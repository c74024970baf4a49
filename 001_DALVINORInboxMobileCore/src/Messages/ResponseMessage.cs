using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the user is waiting for a response from the server.
	/// </summary>
	public class ResponseMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// Only the constructor sets it, through the private setter.
        /// </summary>
        public InfoViewType Type { get; private set; }

        public ResponseMessage(InfoViewType type)
        {
            Type = type;
        }
    }
}
