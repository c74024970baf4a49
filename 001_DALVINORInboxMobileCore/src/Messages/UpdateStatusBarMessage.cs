using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered to update the status bar color.
	/// </summary>
	public class UpdateStatusBarMessage : IWeakReferenceMessage
    {
        public bool IsWebsiteNavBarBackground { get; }

        /// <summary>
        /// Defaults to true, so a message built without an argument uses the website nav bar
        /// background.
        /// </summary>
        public UpdateStatusBarMessage(bool isWebsiteNavBarBackground = true)
        {
            IsWebsiteNavBarBackground = isWebsiteNavBarBackground;
        }
    }
}
