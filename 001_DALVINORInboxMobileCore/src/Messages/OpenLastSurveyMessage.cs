using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message occurs on "Last suvey" button click.
	/// </summary>
	public class OpenLastSurveyMessage : IWeakReferenceMessage
    {
    }
}
