using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the application text font size is changed.
	/// </summary>
	public class ApplicationFontSizeChangedMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// The font size is fixed at construction and read by receivers.
        /// </summary>
        public ApplicationFontSizes FontSize { get; }
        public ApplicationFontSizeChangedMessage(ApplicationFontSizes fontSize)
        {
            FontSize = fontSize;
        }
    }
}
