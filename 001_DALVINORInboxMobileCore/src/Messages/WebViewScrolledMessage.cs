using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the Papyrus WebView has been scrolled.
	/// </summary>
	public class WebViewScrolledMessage: IWeakReferenceMessage
    {
        /// <summary>
        /// The previous scrolled Y.
        /// </summary>
        public int OldScrollY { get; set; }

        /// <summary>
        /// The current scrolled Y.
        /// </summary>
        public int ScrollY { get; set; }

        /// <summary>
        /// The current web page is scrolled to the top.
        /// </summary>
        public bool IsScrolledToTopOfPage { get; set; }

        /// <summary>
        /// A short scroll to the top of the page, a long scroll to the bottom of the page.
        /// </summary>
        public bool IsShortScroll { get; set; }
    }
}
