/*
 * Hosts a PDF viewer in a WebView and exposes its text-search state as bindable properties for the
 * page. The handler reports each search outcome through SetPdfSearchResult, which fills the match
 * count, the "current/total" text and the back/forward flags. GoBack and GoForward then move the
 * selected match and send its index through Handler.Invoke so the viewer jumps to it. Navigation
 * to anything other than local files or about:blank is cancelled and passed to RequestedNavigation
 * subscribers.
 */
using Microsoft.Maui.Controls;
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls
{
    public class PdfViewWithSearch : WebView
    {
        /// <summary>
        /// Last result given to SetPdfSearchResult; GoBack and GoForward change its SelectedResult
        /// in place. When it is null or empty, CanGoBack and CanGoForward are cleared, so the
        /// navigation methods return before touching it.
        /// </summary>
        private PDFSearchResult searchResult;

        public static readonly BindableProperty PdfPathProperty = BindableProperty.Create(nameof(PdfPath), typeof(string), typeof(PdfViewWithSearch), string.Empty, BindingMode.OneWay);

        public string PdfPath
        {
            get => (string)GetValue(PdfPathProperty);
            set => SetValue(PdfPathProperty, value);
        }

        /// <summary>
        /// Setting this makes the handler dispatch a find for the text in the viewer.
        /// </summary>
        public static readonly BindableProperty SearchPathProperty = BindableProperty.Create(nameof(SearchPath), typeof(string), typeof(PdfViewWithSearch), string.Empty, BindingMode.TwoWay);

        public string SearchPath
        {
            get => (string)GetValue(SearchPathProperty);
            set => SetValue(SearchPathProperty, value);
        }

        public static readonly BindableProperty SearchStateProperty = BindableProperty.Create(nameof(SearchState), typeof(SearchStateType), typeof(PdfViewWithSearch), SearchStateType.Undefined);

        public SearchStateType SearchState
        {
            get => (SearchStateType)GetValue(SearchStateProperty);
            set => SetValue(SearchStateProperty, value);
        }

        public static readonly BindableProperty CanGoForwardProperty = BindableProperty.Create(nameof(CanGoForward), typeof(bool), typeof(PdfViewWithSearch), false);

        public bool CanGoForward
        {
            get => (bool)GetValue(CanGoForwardProperty);
            set => SetValue(CanGoForwardProperty, value);
        }

        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create(nameof(CanGoBack), typeof(bool), typeof(PdfViewWithSearch), false);

        public bool CanGoBack
        {
            get => (bool)GetValue(CanGoBackProperty);
            set => SetValue(CanGoBackProperty, value);
        }

        public static readonly BindableProperty SearchResultsCountProperty = BindableProperty.Create(nameof(SearchResultsCount), typeof(int), typeof(PdfViewWithSearch), 0);

        public int SearchResultsCount
        {
            get => (int)GetValue(SearchResultsCountProperty);
            set => SetValue(SearchResultsCountProperty, value);
        }

        public static readonly BindableProperty SearchResultStatsProperty = BindableProperty.Create(nameof(SearchResultStats), typeof(string), typeof(PdfViewWithSearch), string.Empty);

        public string SearchResultStats
        {
            get => (string)GetValue(SearchResultStatsProperty);
            set => SetValue(SearchResultStatsProperty, value);
        }

        public event Action<string> RequestedNavigation;

        public Command GoBackCommand { get; }

        public Command GoForwardCommand { get; }

        public PdfViewWithSearch()
        {
            // The canExecute lambdas read the bindable flags, but commands do not notice when
            // those flags change. That is why each update to CanGoBack or CanGoForward is followed
            // by ChangeCanExecute.
            GoBackCommand = new Command(GoBack, () => CanGoBack);
            GoForwardCommand = new Command(GoForward, () => CanGoForward);

            Navigating += PdfViewWithSearch_Navigating;
        }

        private void PdfViewWithSearch_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The viewer page and the PDF itself load as file URLs, so they must pass through.
            if (e.Url.StartsWith("file:/"))
            {
                return;
            }

            if (e.Url == "about:blank")
            {
                // Removes the stored pdfjs.history entry before the blank page loads; the call is
                // not awaited.
                EvaluateJavaScriptAsync("localStorage.removeItem(\"pdfjs.history\");");
                return;
            }

            // Any other URL, such as a link clicked inside the PDF, is blocked here and handed to
            // subscribers instead.
            e.Cancel = true;
            RequestedNavigation?.Invoke(e.Url);
        }

        public void SetPdfSearchResult(PDFSearchResult searchResult)
        {
            this.searchResult = searchResult;

            // A count of zero or less resets the control the same way as a missing result.
            if (searchResult == null || searchResult.ResultsCount <= 0)
            {
                SearchState = SearchStateType.Undefined;
                CanGoBack = false;
                CanGoForward = false;
                SearchResultsCount = 0;
                SearchResultStats = string.Empty;
            }
            else
            {
                SearchState = searchResult.SearchSuccesful ? SearchStateType.Found : SearchStateType.NotFound;
                CanGoBack = searchResult.CanGoBack;
                CanGoForward = searchResult.CanGoForward;
                GoBackCommand.ChangeCanExecute();
                GoForwardCommand.ChangeCanExecute();
                SearchResultsCount = searchResult.ResultsCount;
                // For example, SelectedResult 3 of ResultsCount 7 shows "3/7".
                SearchResultStats = $"{searchResult.SelectedResult}/{searchResult.ResultsCount}";
            }
        }

        public void GoToPage(int number)
        {
            // Sent through the handler's command mapper, which sets the viewer's current page.
            // Nothing happens while no handler is attached.
            Handler?.Invoke("GoToPage", number);
        }

        public void GoBack()
        {
            if (CanGoBack == false)
            {
                return;
            }

            // Steps run in this order: move the index, re-read both flags from the result, refresh
            // the commands, scroll the viewer, then update the stats text.
            searchResult.SelectedResult--;

            CanGoBack = searchResult.CanGoBack;
            CanGoForward = searchResult.CanGoForward;
            GoBackCommand.ChangeCanExecute();
            GoForwardCommand.ChangeCanExecute();

            GoToSearchItem();

            SearchResultStats = $"{searchResult.SelectedResult}/{searchResult.ResultsCount}";
        }

        public void GoForward()
        {
            if (CanGoForward == false)
            {
                return;
            }

            // Same sequence as GoBack, moving one match forward instead.
            searchResult.SelectedResult++;

            CanGoBack = searchResult.CanGoBack;
            CanGoForward = searchResult.CanGoForward;
            GoBackCommand.ChangeCanExecute();
            GoForwardCommand.ChangeCanExecute();

            GoToSearchItem();

            SearchResultStats = $"{searchResult.SelectedResult}/{searchResult.ResultsCount}";
        }

        public void GoToSearchItem()
        {
            // The handler turns this index into a setSearchElement call in the viewer script; it
            // only acts on int arguments.
            Handler?.Invoke("GoToSearchItem", searchResult.SelectedResult);
        }

        public void FindTextOnPage(FindOnPageRequest request)
        {
            Handler?.Invoke("FindTextOnPage", request);
        }
    }
}
