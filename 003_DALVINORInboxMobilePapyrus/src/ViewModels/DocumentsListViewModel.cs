/*
 * Shows a document list page. The papyrus service loads document view models and builds a folder
 * hierarchy, and the page shows the items of the folder on top of a navigation stack, sorted by
 * the chosen option and then grouped by a type comparer. Folder changes and favorite or selection
 * updates arrive through the weak-reference messenger: a folder change pushes onto the stack, and
 * back navigation pops it. Search text of two or more trimmed characters starts a delayed
 * background search over titles and local page metadata, and each new search cancels the one
 * before it. While searching, blank or shorter text shows the most recently opened documents.
 * Sorting and selection actions use context menus guarded by busy flags.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using System.Collections.ObjectModel;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class DocumentsListViewModel : ViewModelBase,
    IRecipient<ChangeFolderMessage>,
    IRecipient<DocumentUpdateMessage>,
    IDisposable
{
    /// <summary>
    /// Minimum trimmed length for a search to run. IsRecentlyViewedDisplayed compares the untrimmed
    /// text against it, so " a" hides the recently viewed list (length 2) but is still too short to
    /// search once trimmed to "a" (length 1).
    /// </summary>
    private const int CHAR_COUNT_TO_SEARCH = 2;
    private readonly ILogger _logger;
    private readonly IPapyrusService _papyrusService;
    private readonly ILocalMetadataRepository _localMetadataRepository;
    private readonly IControlsService _controlsService;

    /// <summary>
    /// Path of opened folders, with the displayed folder on top. UpdateDocuments() resets it to
    /// only the rebuilt root, Receive(ChangeFolderMessage) pushes onto it, and back navigation pops
    /// only while more than one entry remains. The stack is therefore empty only before the first
    /// load.
    /// </summary>
    private Stack<DocumentFolderViewModel> _folderNavigationStack;
    /// <summary>
    /// Flat list of every document from the last load. The root search and the recently viewed list
    /// both read it, and it stays null until the first load assigns it.
    /// </summary>
    private List<DocumentViewModel>? _viewModels;

    private bool _isSearching;
    private string _searchText;

    public DocumentsListViewModel(
        IPapyrusService papyrusService,
        ILocalMetadataRepository localMetadataRepository, ILogger logger, IControlsService controlsService)
    {
        _papyrusService = papyrusService;
        _localMetadataRepository = localMetadataRepository;
        _controlsService = controlsService;
        _folderNavigationStack = new Stack<DocumentFolderViewModel>();

        // Receives messages regarding user interactions with the folders.
        WeakReferenceMessenger.Default.Register<ChangeFolderMessage>(this);

        // Receives messages regarding user interactions with the documents.
        WeakReferenceMessenger.Default.Register<DocumentUpdateMessage>(this);

        // Keeps the no-results label and header visibility in step with every add, remove or clear
        // on the bound list.
        DocumentListItems.CollectionChanged += OnDocumentListItemsChanged;
        // Connectivity changes re-run the WiFi and internet checks; Dispose detaches this handler.
        Connectivity.ConnectivityChanged += OnConnectivityChanged;
        _logger = logger;
    }

    #region public properties

    public FlyoutPage FlyoutPage { get; set; }

    public VisualElement NavigationBar { get; set; }

    /// <summary>
    /// The setter runs its side effects even when the value does not change. Turning search on
    /// clears the selection first. It then raises the dependent display flags and either starts a
    /// search or, when turned off, restores the current folder listing.
    /// </summary>
    public bool IsSearching
    {
        get { return _isSearching; }
        set
        {
            if (value)
            {
                UnselectAll();
            }

            SetProperty(ref _isSearching, value);
            OnPropertyChanged(nameof(IsRecentlyViewedDisplayed));
            OnPropertyChanged(nameof(IsNoSearchResultsLabelDisplayed));
            OnPropertyChanged(nameof(IsHeaderDisplayed));

            if (IsSearching)
            {
                Search();
            }
            else
            {
                StopSearching();
            }
        }
    }

    /// <summary>
    /// Every change re-raises the dependent flags and reruns the search logic. Null or empty text
    /// goes straight to StopSearching, which shows the recently viewed list while searching is on
    /// and the current folder otherwise.
    /// </summary>
    public string SearchText
    {
        get { return _searchText; }
        set
        {
            SetProperty(ref _searchText, value);
            OnPropertyChanged(nameof(IsRecentlyViewedDisplayed));
            OnPropertyChanged(nameof(IsNoSearchResultsLabelDisplayed));
            OnPropertyChanged(nameof(IsHeaderDisplayed));

            if (string.IsNullOrEmpty(SearchText))
                StopSearching();
            else Search();
        }
    }

    /// <summary>
    /// True only while searching with null text or text shorter than two untrimmed characters; for
    /// example null, "" and "a" all qualify.
    /// </summary>
    public bool IsRecentlyViewedDisplayed => (SearchText == null || SearchText.Length < CHAR_COUNT_TO_SEARCH) && IsSearching;

    #endregion

    #region observable properties

    /// <summary>
    /// Set to Default at the root, NavigaionEnabled inside a subfolder, and SearchEnabled once
    /// Search runs. RefreshData reloads only in Default, and NavigateBackRequest closes search
    /// first when in SearchEnabled.
    /// </summary>
    [ObservableProperty]
    private DocumentListPageState _documentListPageState;

    /// <summary>
    /// Depending on the mode, holds folder nodes, search results or recently viewed entries, and is
    /// cleared and refilled on each change.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<IDocumentViewModel> _documentListItems = new();

    /// <summary>
    /// Read by UpdateDocuments(DocumentFolderViewModel) when ordering items; reset to A_Z whenever
    /// a folder is entered or left.
    /// </summary>
    [ObservableProperty]
    private DocumentSorting _sortingOption;

    [ObservableProperty]
    private ContextMenuViewModel _sortingContextMenuViewModel = new();

    [ObservableProperty]
    private ContextMenuViewModel _selectionContextMenuViewModel = new();

    [ObservableProperty]
    private bool _isWiFiNotConnected;

    [ObservableProperty]
    private bool _canGoback;

    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private string _folderName;

    [ObservableProperty]
    private string _searchResultText;

    [ObservableProperty]
    private bool _isDialogOverlayPresented;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isSortingButtonHighlighted;
    #endregion

    /// <summary>
    /// Token source for the running search. Each new search cancels the previous one, and so does
    /// StopSearching, so a late background result is dropped before it reaches the list.
    /// </summary>
    private CancellationTokenSource? _searchCancellationToken = null;

    #region menu items

    /// <summary>
    /// Kept as fields because ShowSelectionOptions identifies the chosen menu entry by reference
    /// against these instances.
    /// </summary>
    private readonly MenuItemViewModel _favoritesMenuItem = new("Favorites", "favorite_plus_light", "favorite_plus_dark", false);
    private readonly MenuItemViewModel _unfavoriteMenuItem = new("Unfavorite", "favorite_minus_light", "favorite_minus_dark", false);
    private readonly MenuItemViewModel _downloadMenuItem = new("Download", "cloud_light", "cloud_dark", false);
    private readonly MenuItemViewModel _stopDownloadMenuItem = new("Stop Download", "cloud_off_light", "cloud_off_dark", false);
    /// <summary>
    /// Maps each sorting menu item to its option. ShowSortingOptions treats the value returned by
    /// First() as the default when deciding the button highlight. The keys' IsSelected flags act as
    /// the menu checkmarks and are kept in step by UpdateSortingOptions.
    /// </summary>
    private readonly Dictionary<MenuItemViewModel, DocumentSorting> _sortingOptions = new Dictionary<MenuItemViewModel, DocumentSorting>
    {
        [new MenuItemViewModel("From A-Z (Default)", true)] = DocumentSorting.A_Z,
        [new MenuItemViewModel("From Z-A", false)] = DocumentSorting.Z_A,
        [new MenuItemViewModel("Newest - Oldest", false)] = DocumentSorting.Date,
        [new MenuItemViewModel("Oldest - Newest", false)] = DocumentSorting.DateDesc,
    };
    #endregion

    #region lists of items

    /// <summary>
    /// Null until a root has been pushed by the first load.
    /// </summary>
    private DocumentFolderViewModel CurrentFolder =>
        !_folderNavigationStack.Any() ? null : _folderNavigationStack.Peek();

    /// <summary>
    /// Returns a snapshot list, so callers can change IsSelected on its items while looping without
    /// disturbing the query.
    /// </summary>
    private List<IDocumentViewModel> SelectedListItems => DocumentListItems.Where(x => x.IsSelected).ToList();

    public int SelectedListItemsCount => SelectedListItems.Count;

    /// <summary>
    /// Also true for an empty list, since All over no items is true.
    /// </summary>
    public bool IsAllSelected => DocumentListItems.All(x => x.IsSelected);

    public bool IsAnySelected => DocumentListItems.Any(x => x.IsSelected);
    /// <summary>
    /// Also true in the window between Search clearing the list and the delayed results arriving.
    /// </summary>
    public bool IsNoSearchResultsLabelDisplayed => IsSearching && DocumentListItems.Any() is false;
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is true in two cases: while searching with
    /// non-blank text at or above the length threshold, or while the recently viewed list has
    /// entries.
    /// </summary>
    public bool IsHeaderDisplayed => IsSearching && !IsRecentlyViewedDisplayed && !string.IsNullOrWhiteSpace(SearchText)
        || IsRecentlyViewedDisplayed && DocumentListItems.Any();

    #endregion

    #region public methods

    // This is the Initial method called in the View's Behind
    public async Task Initialize()
    {
        try
        {
            //Populate the Documents
            IsLoading = true;
            // Must be fetched before UpdateDocuments, which hands this bar and FlyoutPage to every
            // loaded document view model.
            NavigationBar = (VisualElement)_controlsService.GetNavigationBar();
            RefreshConnectionStatus();
            await UpdateDocuments();
            IsLoading = false;
            //Because of Lot of UI Frames Loading, Fire this Later
            await Task.Delay(1000);
            //After Finished displaying Data
            await _papyrusService.ShowPopupIfMoreThanXMegaBytesToDownload();
        }
        catch (Exception ex)
        {
            // Like most members here, failures are passed to LogExceptCancelledException rather
            // than rethrown, so the calling page sees the call complete.
            _logger.LogExceptCancelledException(ex);
        }
    }

    #endregion

    #region search

    /// <summary>
    /// Switches the page into search mode, clears the list and hands the trimmed text to
    /// TextChangedWithDelay. Results are added later on the main thread.
    /// </summary>
    private void Search()
    {
        try
        {
            DocumentListPageState = DocumentListPageState.SearchEnabled;
            // Reached, for example, when IsSearching turns on before any text is typed;
            // StopSearching then shows the recently viewed list.
            if (string.IsNullOrEmpty(SearchText))
            {
                StopSearching();
                return;
            }
            var text = SearchText.Trim();
            DocumentListItems.Clear();

            // The list is already cleared here, so text that is too short after trimming leaves it
            // empty.
            TextChangedWithDelay(text, CHAR_COUNT_TO_SEARCH);
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }


    // searches in all documents       
    private void TextChangedWithDelay(string text, int countLimit)
    {
        // Cancelling before replacing the source means only the latest call can write results. For
        // example, typing "ab" and then "abc" within 200 ms stops the "ab" run at its delay check.
        _searchCancellationToken?.Cancel();
        _searchCancellationToken = new CancellationTokenSource();
        var token = _searchCancellationToken.Token;

        // pomocna funkcija koja sakriva nasu loading strelicu i opravlja search
        async Task OnFinishLoading()
        {
            try
            {
                // Acts as a debounce: a search superseded during this wait returns without
                // querying anything.
                await Task.Delay(200);
                if (token.IsCancellationRequested) return;

                IEnumerable<DocumentViewModel> viewModelsToSearch;
                // At the root every loaded document is searched; in a subfolder, only the
                // documents that folder enumerates.
                if (CurrentFolder.IsRoot)
                {
                    viewModelsToSearch = _viewModels;
                }
                else
                {
                    viewModelsToSearch = CurrentFolder.EnumerateDocuments().AsEnumerable();
                }

                // Title matches are case-insensitive substring matches, capped at ten, and get
                // Priority 1. Documents found only through page text are added later with Priority
                // 0.
                var found = viewModelsToSearch
                    .Where(x => x.Title.ToLower().Contains(text.ToLower()))
                    .Select(x => new DocumentResultViewModel(x, text, false) { Priority = 1 })
                    .Take(10).ToList();

                if (CurrentFolder.IsRoot)
                {
                    // Page-text lookup across all stored metadata. It receives the search token so
                    // a superseded search can stop it.
                    var findInPages = await _localMetadataRepository.FindMetadataForText(text, 20, token);

                    // Hits are grouped per document. A document already found by title only gains
                    // a snippet. Otherwise it is added if it belongs to the searched set and
                    // skipped if not.
                    foreach (var documentGroup in findInPages.GroupBy(x => x.DocumentId))
                    {
                        var item = found.FirstOrDefault(x => x.InnerDocumentId == documentGroup.Key);
                        if (item is null)
                        {
                            var viewModel = viewModelsToSearch.FirstOrDefault(x => x.IsCurrentDocumentId(documentGroup.Key));
                            if (viewModel is null) continue;

                            item = new DocumentResultViewModel(viewModel, text, false) { Priority = 0 };
                            found.Add(item);
                        }

                        // find first in that document
                        var firstPage = documentGroup.First();
                        // The snippet spans up to 30 characters on each side of the first
                        // case-insensitive match on the group's first page, clamped to the text. A
                        // match at index 10 in 100 characters gives [0..40], and at index 90 gives
                        // [60..100]. If IndexOf returns -1, the range is [0..29], or shorter for
                        // shorter text.
                        var subStart = firstPage.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase);
                        var index = subStart - 30 >= 0 ? subStart - 30 : 0;
                        var end = subStart + 30 <= firstPage.Text.Length ? subStart + 30 : firstPage.Text.Length;
                        var txt = firstPage.Text[index..end];
                        item.Content = txt;
                    }
                }
                else
                {
                    // Passing the folder's document records limits page hits to documents in that
                    // folder.
                    var metadata = viewModelsToSearch.Select(x => x.DocumentRecord);
                    var findInPages = await _localMetadataRepository.FindMetadataForText(text, 20, metadata, token);

                    // Same merge and snippet steps as the root branch above.
                    foreach (var documentGroup in findInPages.GroupBy(x => x.DocumentId))
                    {
                        var item = found.FirstOrDefault(x => x.InnerDocumentId == documentGroup.Key);
                        if (item is null)
                        {
                            var viewModel = viewModelsToSearch.FirstOrDefault(x => x.IsCurrentDocumentId(documentGroup.Key));
                            if (viewModel is null) continue;

                            item = new DocumentResultViewModel(viewModel, text, false) { Priority = 0 };
                            found.Add(item);
                        }

                        // find first in that document
                        var firstPage = documentGroup.First();
                        var subStart = firstPage.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase);
                        var index = subStart - 30 >= 0 ? subStart - 30 : 0;
                        var end = subStart + 30 <= firstPage.Text.Length ? subStart + 30 : firstPage.Text.Length;
                        var txt = firstPage.Text[index..end];
                        item.Content = txt;
                    }
                }

                // UI update
                void UpdateUI()
                {
                    // Checked again on the main thread, because a newer search or StopSearching
                    // may have cancelled this one while the update was queued.
                    if (token.IsCancellationRequested) return;

                    foreach (var item in found)
                    {
                        item.SearchText = text;

                        DocumentListItems.Add(item);
                    }

                    var x = found.Count;
                    // Counts title and page-text results together: 1 gives "1 document" and 0
                    // gives "0 documents".
                    SearchResultText = $"{x} {(x == 1 ? "document" : "documents")}";
                    // Clears the spinner that the synchronous part of this method turned on.
                    IsRefreshing = false;
                }

                // DocumentListItems is bound to the UI, so results are added on the main thread
                // rather than on the background thread that ran the search.
                MainThread.BeginInvokeOnMainThread(UpdateUI);
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex);
            }
        }

        try
        {
            // Runs synchronously before the background task. Blank or too-short text returns from
            // the whole method here, so no search task starts and the spinner is not shown.
            SearchResultText = null;

            if (string.IsNullOrWhiteSpace(text))
                return;

            if (text.Length < countLimit)
                return;

            if (IsRefreshing is false)
                IsRefreshing = true;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }

        // Not awaited; the local function catches and logs its own exceptions.
        Task.Run(OnFinishLoading);
    }

    /// <summary>
    /// Cancels any pending search. It then either restores the current folder's items or, while
    /// searching with short text, fills the list with up to five recently opened documents.
    /// </summary>
    private void StopSearching()
    {
        try
        {
            _searchCancellationToken?.Cancel();
            if (IsRecentlyViewedDisplayed is false)
            {
                // Redrawing the folder also moves DocumentListPageState out of SearchEnabled.
                UpdateDocuments(CurrentFolder);
            }
            else
            {
                DocumentListItems.Clear();

                // Only documents with a LastOpened later than DateTime.MinValue qualify. They are
                // ordered newest first and wrapped as result view models with no search text.
                var recentlyUsedFiles = _viewModels.Where(x => x.LastOpened.HasValue)
                .Where(x => x.LastOpened.Value > DateTime.MinValue)
                .OrderByDescending(x => x.LastOpened)
                .Take(5)
                .Select(x => new DocumentResultViewModel(x, null, true));

                foreach (var item in recentlyUsedFiles)
                {
                    DocumentListItems.Add(item);
                }
                SearchResultText = "Recently viewed";
            }

        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    #endregion


    #region relay commands

    [RelayCommand]
    private void CloseDialogOverlay()
    {
        try
        {
            // Hides the overlay, then dismisses whichever context menu is open and allows
            // dismissal.
            IsDialogOverlayPresented = false;
            if (SelectionContextMenuViewModel.IsDisplaying
            && SelectionContextMenuViewModel.CanBeDismissed)
            {
                SelectionContextMenuViewModel.Dismiss();
            }

            if (SortingContextMenuViewModel.IsDisplaying
                && SortingContextMenuViewModel.CanBeDismissed)
            {
                SortingContextMenuViewModel.Dismiss();
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    /// <summary>
    /// Stop Searching
    /// </summary>
    [RelayCommand]
    private void CancelSearching()
    {
        try
        {
            // With IsSearching off, each of these three steps reaches StopSearching, and each call
            // cancels the token and redraws the current folder.
            IsSearching = false;
            SearchText = null;
            StopSearching();
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    /// <summary>
    /// Sync all the documents with the API's again.
    /// </summary>
    [RelayCommand]
    private async Task RefreshData()
    {
        try
        {
            IsRefreshing = true;
            // Reloads only in the Default state, which is set when the root is shown outside
            // search. In a subfolder or during search, the spinner is simply turned off again.
            if (DocumentListPageState == DocumentListPageState.Default)
            {
                await UpdateDocuments();
            }
            IsRefreshing = false;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }


    [RelayCommand]
    private async Task ShowSortingOptions()
    {
        try
        {
            // IsBusy stops a second sorting menu from opening while one is shown. It is released
            // only after the 100 ms delay below.
            if (SortingContextMenuViewModel.IsBusy)
            {
                return;
            }

            IsDialogOverlayPresented = true;
            SortingContextMenuViewModel.IsBusy = true;
            IsSortingButtonHighlighted = true;
            var selectedItem = await SortingContextMenuViewModel.ShowAsync(_sortingOptions.Keys, true);
            if (selectedItem is not null)
            {
                // deselect all
                foreach (var menuItem in _sortingOptions.Keys)
                    menuItem.IsSelected = false;

                // select current one
                selectedItem.IsSelected = true;
                // The chosen option is applied to the current folder at once.
                SortingOption = _sortingOptions[selectedItem];
                UpdateDocuments(CurrentFolder);
            }

            // Once the menu closes, the button stays highlighted only for a non-default option.
            IsSortingButtonHighlighted = SortingOption != _sortingOptions.First().Value;
            await Task.Delay(100);
            IsDialogOverlayPresented = false;
            SortingContextMenuViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    [RelayCommand]
    private async Task ShowSelectionOptions()
    {
        try
        {
            if (SelectionContextMenuViewModel.IsBusy)
            {
                return;
            }

            IsDialogOverlayPresented = true;
            SelectionContextMenuViewModel.IsBusy = true;
            var selectedItems = SelectedListItems;
            var itemsToDisplay = new List<MenuItemViewModel>();

            // If any selected item is updating, only stop-download is offered. Otherwise download
            // is offered, disabled when every selected item is already Ready.
            if (selectedItems.Any(x => x.DocumentState == DocumentState.Updating))
            {
                itemsToDisplay.Add(_stopDownloadMenuItem);
            }
            else
            {
                _downloadMenuItem.IsEnabled = !selectedItems.All(x => x.DocumentState == DocumentState.Ready);
                itemsToDisplay.Add(_downloadMenuItem);
            }

            // The favorite toggle is hidden when any selected item is titled "Favorites". It shows
            // unfavorite only when all selected items are favorites, so a mixed selection gets the
            // favorites entry.
            if (selectedItems.All(x => string.Equals(x.Title, "Favorites") is false))
            {
                itemsToDisplay.Add(selectedItems.All(x => x.IsFavorite) ? _unfavoriteMenuItem : _favoritesMenuItem);
            }

            var selectedItem = await SelectionContextMenuViewModel.ShowAsync(itemsToDisplay, true);

            // Dismissed without a choice: only the busy flag is released, after the same delay.
            if (selectedItem is null)
            {
                await Task.Delay(100);
                SelectionContextMenuViewModel.IsBusy = false;
                return;
            }

            if (selectedItem == _favoritesMenuItem)
            {
                selectedItems.ForEach(x => x.IsFavorite = true);
                SnackbarViewModel.Current.ShowAddedToFavoritesMessage();
            }
            else if (selectedItem == _unfavoriteMenuItem)
            {
                selectedItems.ForEach(x => x.IsFavorite = false);
            }
            else if (selectedItem == _downloadMenuItem)
            {
                // Download and stop-download deselect each item before acting on it.
                selectedItems.ForEach(x =>
                {
                    x.IsSelected = false;
                    x.StartSyncronization();
                });
            }
            else if (selectedItem == _stopDownloadMenuItem)
            {
                selectedItems.ForEach(x =>
                {
                    x.IsSelected = false;
                    x.StopSyncronization();
                });
            }

            await Task.Delay(100);
            IsDialogOverlayPresented = false;
            SelectionContextMenuViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        try
        {
            RefreshConnectionStatus();
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    [RelayCommand]
    private void NavigateBack()
    {
        try
        {
            // The root entry is never popped. Leaving a folder clears the selection and resets
            // sorting to A_Z before the parent is redrawn.
            if (_folderNavigationStack.Count > 1)
            {
                UnselectAll();
                SortingOption = DocumentSorting.A_Z;
                UpdateSortingOptions();
                _folderNavigationStack.Pop();
                UpdateDocuments(CurrentFolder);
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    [RelayCommand]
    private void RefreshConnectionStatus()
    {
        try
        {
            // The WiFi flag depends only on whether a WiFi profile is listed, independent of
            // whether the internet is reachable.
            IsWiFiNotConnected = Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) is false;
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                // Since we cant know at this point if the message was already shown or not, we need to check it in the SnackbarViewModel
                // also, the re-show time should be handled there as well since signalr connection is continuesly retrying.
                SnackbarViewModel.Current.ShowNoInternetMessage();
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    [RelayCommand]
    private void SelectOrUnselectAll()
    {
        try
        {
            // If every item is selected, all are cleared; otherwise all become selected, so 2 of 5
            // selected becomes 5 of 5.
            var select = IsAllSelected;
            foreach (var item in DocumentListItems)
            {
                item.IsSelected = !select;
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }


    [RelayCommand]
    private void UnselectAll()
    {
        try
        {
            foreach (var item in SelectedListItems)
            {
                item.IsSelected = false;
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    #endregion

    #region reloading data

    public void Dispose()
    {
        // Only the connectivity handler is detached here; the messenger registrations use weak
        // references.
        Connectivity.ConnectivityChanged -= OnConnectivityChanged;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// This method will update and create the folders stack.
    /// </summary>
    /// <returns></returns>
    private async Task UpdateDocuments()
    {
        // Reloads all documents, hands FlyoutPage and NavigationBar to each, builds a fresh
        // hierarchy and returns to its root. A null result returns before the stack or list is
        // touched.
        try
        {
            UnselectAll();
            _viewModels =  await _papyrusService.GetDocumentViewModels(true);
            if (_viewModels is null)
            {
                return;
            }
            foreach(var viewModel in _viewModels)
            {
                viewModel.FlyoutPage = FlyoutPage;
                viewModel.NavigationBar = NavigationBar;
            }
            var rootDirectory = await _papyrusService.BuildHierarchy(_viewModels);
            // The stack is reset to the rebuilt root, and the list then shows that root.
            _folderNavigationStack.Clear();
            _folderNavigationStack.Push(rootDirectory);
            UpdateDocuments(CurrentFolder);
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    /// <summary>
    /// Updates the list with the items of the given folder, using the current sorting option.
    /// </summary>
    /// <param name="documentFolder">The folder whose items are displayed</param>
    private void UpdateDocuments(DocumentFolderViewModel documentFolder)
    {
        try
        {
            // The list is rebuilt from scratch, so any search results or recently viewed entries
            // are dropped.
            DocumentListItems.Clear();
            FolderName = documentFolder.IsRoot ? "Documents" : documentFolder.Title;
            CanGoback = !documentFolder.IsRoot;
            DocumentListPageState = CanGoback ? DocumentListPageState.NavigaionEnabled : DocumentListPageState.Default;

            // Order the items by document type first
            IEnumerable<IDocumentViewModel> documentsToAdd = documentFolder.GetNodes();

            // Sorting
            documentsToAdd = SortingOption switch
            {
                DocumentSorting.A_Z => documentsToAdd.OrderBy(x => x.Title),
                DocumentSorting.Z_A => documentsToAdd.OrderByDescending(x => x.Title),
                DocumentSorting.Date => documentsToAdd.OrderByDescending(x => x.LastUpdated),
                DocumentSorting.DateDesc => documentsToAdd.OrderBy(x => x.LastUpdated),
                _ => documentsToAdd
            };

            // OrderBy is a stable sort, so applying DocumentTypeComparer last keeps the chosen
            // title or date order within each type group.
            foreach (var item in documentsToAdd.OrderBy(x => x, new DocumentTypeComparer()))
            {
                DocumentListItems.Add(item);
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    /// <summary>
    /// Makes the sorting menu checkmarks match SortingOption; after a reset to A_Z, only the A_Z
    /// entry is selected.
    /// </summary>
    private void UpdateSortingOptions()
    {
        try
        {
            // deselecting all
            foreach (var menuItem in _sortingOptions.Keys)
                menuItem.IsSelected = false;

            // selecting one that fits the SortingOptions
            var selectedItem = _sortingOptions.FirstOrDefault(x => x.Value == SortingOption);
            // FirstOrDefault on a dictionary yields a default pair with a null Key when nothing
            // matches, hence this check.
            if (selectedItem.Key is not null)
                selectedItem.Key.IsSelected = true;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    public void Receive(ChangeFolderMessage message)
    {

        try
        {
            // Entering a folder clears the selection and resets sorting before pushing the folder,
            // which then becomes CurrentFolder and is drawn.
            UnselectAll();
            SortingOption = DocumentSorting.A_Z;
            UpdateSortingOptions();
            _folderNavigationStack.Push(message.NewFolder);
            UpdateDocuments(CurrentFolder);
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    public void Receive(DocumentUpdateMessage message)
    {
        try
        {
            switch (message.DocumentUpdateType)
            {
                // Favorite changes redraw the list only at the root or in a favorites folder, and
                // the selection is cleared first in the latter.
                case DocumentUpdateType.Favorites:
                    // reload whatever folder we are on in case favorite state changed
                    if (CurrentFolder is not null)
                    {
                        if (CurrentFolder.IsRoot ||
                            CurrentFolder is FavoritesDocumentFolderViewModel)
                        {
                            if (CurrentFolder is FavoritesDocumentFolderViewModel)
                                UnselectAll();

                            UpdateDocuments(CurrentFolder);
                        }
                    }

                    break;
                case DocumentUpdateType.Selection:
                    // notify if the user selected all documents in the list
                    OnPropertyChanged(nameof(IsAllSelected));
                    OnPropertyChanged(nameof(IsAnySelected));
                    OnPropertyChanged(nameof(SelectedListItemsCount));
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    private void OnDocumentListItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        try
        {
            // Both flags read DocumentListItems.Any(), so they are re-raised on every collection
            // change.
            OnPropertyChanged(nameof(IsNoSearchResultsLabelDisplayed));
            OnPropertyChanged(nameof(IsHeaderDisplayed));
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    #endregion

    protected override void RequestGlobalNavigationToRoot()
    {
        try
        {
            // Toggles the flyout menu open or closed instead of navigating.
            if (FlyoutPage != null)
                FlyoutPage.IsPresented = !FlyoutPage.IsPresented;
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    protected override void RequestGlobalNavigationToNotifications()
    {
        try
        {
            // Selection is cleared before navigation is handed to the base class.
            UnselectAll();
            base.RequestGlobalNavigationToNotifications();
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    protected override void RequestGlobalNavigationToSettings()
    {
        try
        {
            // Same as the notifications override: selection is cleared before the base navigation
            // runs.
            UnselectAll();
            base.RequestGlobalNavigationToSettings();
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex);
        }
    }

    /// <summary>
    /// Returns true when the back press was handled here, either by closing search or by popping a
    /// folder. False leaves the press to the standard flow.
    /// </summary>
    public override bool NavigateBackRequest()
    {
        // before everything, close search
        if (DocumentListPageState == DocumentListPageState.SearchEnabled)
        {
            IsSearching = false;
            SearchText = null;
            StopSearching();
            return true;
        }

        // Same reset and pop steps as NavigateBack, but reports whether anything was handled.
        if (_folderNavigationStack.Count > 1)
        {
            UnselectAll();
            SortingOption = DocumentSorting.A_Z;
            UpdateSortingOptions();
            _folderNavigationStack.Pop();
            UpdateDocuments(CurrentFolder);
            return true;
        }

        // if it did not handle anything, it should return false to signal standard flow
        return false;
    }
}
