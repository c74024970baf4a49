/*
 * Tracks a search's hit count and 1-based selected hit; going back is allowed above 1, and going
 * forward below the count.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public class PDFSearchResult
    { 
		public bool SearchSuccesful => this.ResultsCount > 0;

		public int ResultsCount { get; set; }
		public int SelectedResult { get; set; }
		public bool CanGoBack => this.SelectedResult > 1;
		public bool CanGoForward => this.SelectedResult < this.ResultsCount;
	}
}
