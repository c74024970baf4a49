using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when user configuration need to be refreshed.
	/// </summary>
	public class RefreshConfigurationMessage : IWeakReferenceMessage
    {
    }
}
