using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered to move the app to the background (User clicked the Back Button on the main mobile page).
    /// </summary>
    public class MoveAppToBackgroundMessage : IWeakReferenceMessage
    {
    }
}
