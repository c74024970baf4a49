using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs when the Dashboard page initialized.
	/// </summary>
	public class DashboardInitializedMessage : IWeakReferenceMessage
    {      
    }
}
