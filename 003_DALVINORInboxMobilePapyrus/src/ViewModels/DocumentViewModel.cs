/*
 * Presents one stored document as a list item and drives its download-and-index sync.
 * PrepareValues derives the display fields and DocumentState from the DocumentMetadataRecord.
 * StartSyncronization moves a RequiresUpdate document to Updating and enqueues SyncronizeAsync on
 * the QueueService; that task downloads, parses, stores page text and metadata, then reruns
 * PrepareValues on the main thread. StopSyncronization cancels through the shared
 * CancellationTokenSource. Changes to taps, favourites, selection and progress are broadcast as
 * DocumentUpdateMessage through the weak-reference messenger, and links are routed to mail, phone,
 * a local PDF preview or in-app navigation.
 */
using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using DALVINOR.Inbox.Mobile.Papyrus.Views;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using System.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using DALVINOR.Inbox.Mobile.Core.Extensions;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public partial class DocumentViewModel : ViewModelBase, IDocumentViewModel
{
    /// <summary>
    /// Each [ObservableProperty] field generates a public property that raises change notification.
    /// Writing the field directly, as PrepareValues and UpdateFavoritesNoPropagation do with
    /// _isFavorite, skips the notification and the generated On...Changed hook.
    /// </summary>
    [ObservableProperty] private bool _isSelected;
    [ObservableProperty] private bool _isNewDocument;
    [ObservableProperty] private string _title = string.Empty;
    /// <summary>
    /// SubtitleStatus holds the leading label, such as "Updating: ", and SubtitileInfo holds the
    /// text after it; the view shows them together.
    /// </summary>
    [ObservableProperty] private string _subtitleStatus = string.Empty;
    [ObservableProperty] private string _subtitileInfo = string.Empty;
    [ObservableProperty] private DocumentState _documentState;
    [ObservableProperty] private string _icon;
    [ObservableProperty] private int _progress;
    [ObservableProperty] private bool _isFavorite;
    [ObservableProperty] private bool _hasFile;
    [ObservableProperty] private int _downloadedSize;
    /// <summary>
    /// TotalSize is the number already scaled into SizeUnits by FileSizeHelper, while
    /// TotalSizeInBytes keeps the raw byte count.
    /// </summary>
    [ObservableProperty] private int _totalSize;
    [ObservableProperty] private string _sizeUnits = string.Empty;
    [ObservableProperty] private string _pdfPath = string.Empty;
    [ObservableProperty] private DateTime _lastUpdated;
    [ObservableProperty] private DateTime? _lastOpened;
    [ObservableProperty] private string _searchText = string.Empty;

    private readonly IFileService _fileService;
    private readonly ILocalMetadataRepository _localMetadataRepository;
    private readonly ILogger _logger;
    private readonly DocumentsService _documentsService;
    private readonly QueueService _queueService;
    private readonly PapyrusService _papyrusService;
    /// <summary>
    /// Created by each StartSyncronization before the task is enqueued, so SyncronizeAsync can read
    /// its token. StopSyncronization cancels it and sets it to null.
    /// </summary>
    private CancellationTokenSource? _cancelAction;
    /// <summary>
    /// Gates the automatic restart in PrepareValues. It starts true, so the refresh run by the
    /// constructor never begins a sync.
    /// </summary>
    private bool _isFirstAttempt = true;

    public int Priority { get; }
    public string? Path { get; set; }
    public string? OriginalPath { get; set; }
    /// <summary>
    /// A single document always counts as one item, matching EnumerateDocuments.
    /// </summary>
    public int Count { get; } = 1;
    public int TotalSizeInBytes { get; set; }
    public int DownloadedSizeInBytes { get; set; }
    public DocumentMetadataRecord DocumentRecord { get; private set; }
    public FlyoutPage? FlyoutPage { get; set; }
    public VisualElement? NavigationBar { get; set; }


    public DocumentViewModel(IFileService fileService, QueueService queueService, PapyrusService papyrusService, DocumentMetadataRecord documentMetadataRecord, ILocalMetadataRepository localMetadataRepository, DocumentsService documentsService, ILogger logger)
    {
        _fileService = fileService;
        _queueService = queueService;
        _papyrusService = papyrusService;
        DocumentRecord = documentMetadataRecord;
        _localMetadataRepository = localMetadataRepository;
        _documentsService = documentsService;
        _logger = logger;
        // DocumentRecord must be assigned before this call, because PrepareValues reads every
        // display value from it.
        PrepareValues();
    }

    public void StartSyncronization()
    {
        try
        {
            // Acts only on a RequiresUpdate document, so a second call while Updating does not
            // enqueue a second download.
            if (this.DocumentState != DocumentState.RequiresUpdate)
                return;

            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                SnackbarViewModel.Current.ShowNoInternetMessage();
                return;
            }

            this.Progress = 0;
            this.DocumentState = DocumentState.Updating;

            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
            {
                DocumentUpdateType = DocumentUpdateType.Progress,
                Path = Path,
                UpdateFavoriteFolder = IsFavorite
            });

            // The token source must exist before the task is queued. If it is missing or already
            // cancelled when the task runs, the task only refreshes the display.
            _cancelAction = new CancellationTokenSource();
            _queueService.EnqueueTask(SyncronizeAsync);
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(StartSyncronization));
        }
    }

    public void StopSyncronization()
    {
        try
        {
            if (this.DocumentState != DocumentState.Updating)
                return;

            if (_cancelAction == null)
                return;

            _cancelAction.Cancel();
            _cancelAction = null;
            // The display refresh that the cancelled run ends with must not start it again.
            _isFirstAttempt = true;

            // Falls back to the state that PrepareValues would derive: still stale if the last
            // completed sync is older than the last server change, otherwise Ready.
            if (DocumentRecord.LastSyncronized < DocumentRecord.LastModified)
            {
                this.DocumentState = DocumentState.RequiresUpdate;
            }
            else
            {
                this.DocumentState = DocumentState.Ready;
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(StopSyncronization));
        }
    }

    public void RequestDelete()
    {
        try
        {
            // The catch below covers only the enqueuing. The file is deleted before its metadata
            // row, and both run later through the same queue as syncs.
            _queueService.EnqueueTask(async () =>
            {
                await _fileService.DeleteDocument(DocumentRecord);
                await _localMetadataRepository.DeleteDocumentMetadata(DocumentRecord);
            });
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(RequestDelete));
        }
    }

    /// <summary>
    /// The two overloads compare different identifiers: the string form checks Id, and the Guid
    /// form checks DocumentId.
    /// </summary>
    public bool IsCurrentDocumentId(string id)
    {
        return DocumentRecord.Id == id;
    }

    public bool IsCurrentDocumentId(Guid id)
    {
        return DocumentRecord.DocumentId == id;
    }

    public Guid GetInnerDocumentId()
    {
        return DocumentRecord.DocumentId;
    }

    /// <summary>
    /// Yields exactly this item, so a single document can be enumerated in the same way as other
    /// IDocumentViewModel implementations.
    /// </summary>
    public IEnumerable<DocumentViewModel> EnumerateDocuments()
    {
        yield return this;
    }

    /// <summary>
    /// async void, so every failure must be caught here. Checks run in order: mail or SMS, phone, a
    /// known PDF link, and finally in-app navigation.
    /// </summary>
    public async void NavigateToDocument(string url)
    {
        try
        {
            // The scheme is matched case-insensitively anywhere in the string, and the whole URL
            // is lower-cased before launching.
            if (url.ToLowerInvariant().Contains("mailto:") || url.ToLowerInvariant().Contains("sms:"))
            {
                await Launcher.OpenAsync(new Uri(url.ToLower()));
                return;
            }

            if (url.ToLowerInvariant().Contains("tel:"))
            {
                var number = HttpUrlUtilities.GetPhoneNumberFromUrl(url);
                // A tel link whose number cannot be extracted, or a device without a dialer, ends
                // here silently and never reaches in-app navigation.
                if (!string.IsNullOrEmpty(number) && PhoneDialer.IsSupported)
                {
                    PhoneDialer.Open(number);
                }
                return;
            }

            // A PDF link on the fixed host is first looked up among local documents. If there is
            // no match, or the match has no file and the device is online, execution falls through
            // to route navigation.
            if (url.StartsWith("https://www.contoso.example") && url.EndsWith(".pdf"))
            {                
                var doumentViewModel = _papyrusService.GetDocumentByLink(url);

                if(doumentViewModel is not null)
                {
                    if(doumentViewModel.HasFile)
                    {
                        WeakReferenceMessenger.Default.Send(PapyrusNavigationMessage.Forward(new DocumentPreviewPage()
                        {
                            BindingContext = doumentViewModel
                        }));
                        return;
                    }
                    else if(Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                    {
                        SnackbarViewModel.Current.ShowNoInternetMessage();
                        return;
                    }
                }
            }

            string newUrl;

            // The prefix test is case-sensitive, but the replacement ignores case.
            if (url.StartsWith("http:"))
            {
                newUrl = url.Replace("http:", "https:", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                newUrl = url;
            }

            // Connectivity is checked again when the main thread runs this callback, because
            // conditions may change before it runs. The route title is the link's host name.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                {
                    SnackbarViewModel.Current.ShowNoInternetMessage();
                    return;
                }

                var uri = new Uri(newUrl);
                WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails()
                {
                    Route = newUrl,
                    Title = uri.Host
                }));
            });
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(NavigateToDocument));
        }
    }

    /// <summary>
    /// Sets the backing field only, so no Favorites message is sent and nothing is persisted. Use
    /// this to mirror a change made elsewhere.
    /// </summary>
    public void UpdateFavoritesNoPropagation(bool isFavorite)
    {
        _isFavorite = isFavorite;
    }

    [RelayCommand]
    public void ItemTapped()
    {
        try
        {
            // Opening a downloaded document clears its new flag and stamps LastOpened on both the
            // view model and the record. The metadata is saved before the New message and the
            // navigation to the preview run on the main thread.
            if (HasFile)
            {
                this.IsNewDocument = false;
                this.LastOpened = DateTime.Now;

                DocumentRecord.IsNew = false;
                DocumentRecord.LastOpened = LastOpened;

                _ = Task.Run(async () =>
                 {
                     await UpdateMetadata();

                     MainThread.BeginInvokeOnMainThread(() =>
                    {
                        WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
                        {
                            DocumentUpdateType = DocumentUpdateType.New,
                            Path = Path,
                            UpdateFavoriteFolder = IsFavorite
                        });

                        WeakReferenceMessenger.Default.Send(PapyrusNavigationMessage.Forward(new DocumentPreviewPage()
                        {
                            BindingContext = this,
                        }));
                    });
                 });
            }
            else if (this.DocumentState == DocumentState.RequiresUpdate)
            {
                StartSyncronization();
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(ItemTapped));
        }
    }

    [RelayCommand]
    public void ItemProgressIconTapped()
    {
        try
        {
            // The progress icon toggles: it starts a stale document, stops one that is updating,
            // and in any other state only rebroadcasts the state.
            if (this.DocumentState == DocumentState.RequiresUpdate)
            {
                StartSyncronization();
                return;
            }

            if (this.DocumentState == DocumentState.Updating)
            {
                StopSyncronization();
                return;
            }

            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
            {
                DocumentUpdateType = DocumentUpdateType.State,
                Path = Path,
                UpdateFavoriteFolder = IsFavorite
            });
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(ItemProgressIconTapped));
        }
    }

    [RelayCommand]
    private void NavigatePapyrusBack()
    {
        try
        {
            // Clears the search text before sending the Back message, as NavigateBackRequest also
            // does.
            SearchText = null;
            WeakReferenceMessenger.Default.Send(PapyrusNavigationMessage.Back());
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(NavigatePapyrusBack));
        }
    }

    /// <summary>
    /// Runs on every selection change, including deselection, so listeners can recount the selected
    /// items.
    /// </summary>
    partial void OnIsSelectedChanged(bool value)
    {
        WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
        {
            DocumentUpdateType = DocumentUpdateType.Selection,
            Path = Path,
            UpdateFavoriteFolder = IsFavorite
        });
    }

    /// <summary>
    /// Instead of navigating, this toggles whether the flyout menu is shown. It does nothing while
    /// FlyoutPage is unset.
    /// </summary>
    protected override void RequestGlobalNavigationToRoot()
    {
        try
        {
            if (FlyoutPage is not null)
            {
                FlyoutPage.IsPresented = !FlyoutPage.IsPresented;
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(RequestGlobalNavigationToRoot));
        }
    }

    /// <summary>
    /// Runs from the constructor and at the end of each sync run. It rebuilds every display field
    /// from DocumentRecord, so a refresh after a sync reflects the updated record.
    /// </summary>
    private void PrepareValues()
    {
        try
        {
            this.Icon = "pdf";
            this.IsNewDocument = DocumentRecord.IsNew;
            this.LastOpened = DocumentRecord.LastOpened;
            _isFavorite = DocumentRecord.IsFavorite;
            this.TotalSizeInBytes = DocumentRecord.Size;

            var (formattedSize, units) = Helpers.FileSizeHelper.GetFileSize(DocumentRecord.Size);
            this.SizeUnits = units;
            this.TotalSize = formattedSize;
            // An empty or null Title falls back to the file Name.
            this.Title = string.IsNullOrEmpty(DocumentRecord.Title) ? DocumentRecord.Name : DocumentRecord.Title;

            // Strips the fixed library prefix together with its trailing slash, so a path that
            // starts with it keeps no leading slash.
            OriginalPath = SanitizeOriginalPass(DocumentRecord.Path);
            // LastDownloadedTime is preferred; LastModified is shown only if the document was
            // never downloaded.
            this.LastUpdated = DocumentRecord.LastDownloadedTime ?? DocumentRecord.LastModified;
            this.SubtitleStatus = "Last update: ";
            // A new document shows no date. For example, if FileSizeHelper returns (3, "MB"), the
            // text is " - 3 MB".
            this.SubtitileInfo = $"{(IsNewDocument ? string.Empty : GetDateString(LastUpdated))} - {TotalSize} {SizeUnits}";

            if (!string.IsNullOrEmpty(DocumentRecord.FileLocation))
            {
                PdfPath = _fileService.GetCachedFilePath(DocumentRecord.FileLocation);
                HasFile = true;
                // With a cached file, the page count is appended, for example "... - 3 MB (1
                // page)" or "(12 pages)".
                this.SubtitileInfo = $"{(IsNewDocument ? string.Empty : GetDateString(LastUpdated))} - {TotalSize} {SizeUnits} ({DocumentRecord.PageCount} {(DocumentRecord.PageCount == 1 ? "page" : "pages")})";
            }

            // Removes the last occurrence of Name from the path, then drops the trailing separator.
            // For example, "/A/B/Report.pdf" with Name "Report.pdf" becomes "/A/B".
            Path = SanitzePass(DocumentRecord.Path.ParentPathWithout(DocumentRecord.Name));

            if (DocumentRecord.LastSyncronized < DocumentRecord.LastModified)
            {
                DocumentState = DocumentState.RequiresUpdate;
                // The constructor's call, and the first one after a stopped or failed sync, skip
                // starting a sync. Any other call that finds LastSyncronized still behind
                // LastModified enqueues a new one.
                if (!_isFirstAttempt)
                    StartSyncronization();
                _isFirstAttempt = false;
            }
            else
            {
                DocumentState = DocumentState.Ready;
            }

            // The State message is sent on every refresh, whichever state was chosen.
            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
            {
                DocumentUpdateType = DocumentUpdateType.State,
                Path = Path,
                UpdateFavoriteFolder = IsFavorite
            });
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(PrepareValues));
        }
    }

    /// <summary>
    /// Removes every occurrence of the prefix, not only a leading one.
    /// </summary>
    private string SanitizeOriginalPass(string path)
    {
        return path.Replace("/sitecore/media library/", string.Empty);
    }

    private string SanitzePass(string path)
    {
        // Removes both fixed segments wherever they appear. If nothing remains, as with a document
        // stored directly under them, the path becomes the root "/".
        var pass = path.Replace("/sitecore/media library/Contoso/Member/Committee", string.Empty).Replace("/GEN/Docs", string.Empty);

        if (string.Equals(pass, string.Empty))
            pass = "/";

        return pass;
    }

    private async Task SyncronizeAsync()
    {
        // The token source is read when the queued task runs, not when it was enqueued. A stop
        // that happened in between leaves it null, and the task only refreshes the display.
        var token = _cancelAction?.Token;
        if (token == null || token.Value.IsCancellationRequested)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                PrepareValues();
            });
            return;
        }

        MainThread.BeginInvokeOnMainThread(() =>
        {
            DocumentState = DocumentState.Updating;
            SubtitleStatus = "Updating: ";
            SubtitileInfo = $"0% - 0/{TotalSize} {SizeUnits}";
        });

        try
        {
            // Download and parse report through the same progress callback and token, so the
            // progress bar and cancellation cover both steps.
            var file = await _fileService.DownloadDocument(DocumentRecord, OnUpdateProgress, token.Value);
            var content = _documentsService.ParseDocument(DocumentRecord, file, OnUpdateProgress, token.Value);

            // The document's earlier page records are removed before the new pages are written.
            await _localMetadataRepository.DeletePageMetadata(new[] { DocumentRecord.Id });

            DocumentRecord.LastDownloadedTime = DateTime.Now;
            // Setting LastSyncronized equal to LastModified is what makes the closing
            // PrepareValues choose Ready rather than RequiresUpdate.
            DocumentRecord.LastSyncronized = DocumentRecord.LastModified;
            DocumentRecord.PageCount = content.Count;
            DocumentRecord.FileLocation = file.FileName;

            // HasFile is set before the metadata save, so a tap after this point opens the
            // preview.
            HasFile = true;
            await UpdateMetadata();

            // UpdateMetadata logs and swallows its own errors, so the page records are still
            // created even if that save failed.
            await _localMetadataRepository.CreateMetadata(content.Select(x => new DocumentPageRecord()
            {
                DocumentId = DocumentRecord.Id,
                PageNumber = x.Page,
                Text = x.Text,
            }).ToList());

        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(SyncronizeAsync));
            // The display refresh below must not start a failed sync again; a tap retries it.
            _isFirstAttempt = true;
        }

        // Runs after both success and failure, returning the item to a state derived from the
        // record.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            PrepareValues();
        });
    }

    private void OnUpdateProgress(OperationProgress args)
    {
        // Skips repeated values, so the main thread gets one update for each change in percentage.
        if (Progress == args.CalculatedProgress)
            return;

        MainThread.BeginInvokeOnMainThread(() =>
        {
            this.Progress = args.CalculatedProgress;
            // Dividing by 100.0 keeps the fraction from truncating to zero. For example, at 25%
            // with TotalSize 12 this gives (int)(12 × 0.25) = 3, and 2,000,000 bytes give 500,000.
            this.DownloadedSize = (int)(this.TotalSize * (Progress / 100.0));
            this.DownloadedSizeInBytes = (int)(this.TotalSizeInBytes * (Progress / 100.0));
            this.SubtitileInfo = $"{Progress}% - {DownloadedSize}/{TotalSize} {SizeUnits}";

            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
            {
                DocumentUpdateType = DocumentUpdateType.Progress,
                Path = Path,
                UpdateFavoriteFolder = IsFavorite
            });
        });
    }

    [RelayCommand]
    private void ChangeIsFavorite()
    {
        try
        {
            // The snackbar appears only when a favourite is added, not when one is removed.
            this.IsFavorite = !IsFavorite;

            if (IsFavorite)
            {
                SnackbarViewModel.Current.ShowAddedToFavoritesMessage();
            }
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(ChangeIsFavorite));
        }
    }

    /// <summary>
    /// Generated hook that runs after the property setter. It copies the flag to the record and
    /// saves it without awaiting; the Favorites message is sent even when DocumentRecord is null.
    /// </summary>
    partial void OnIsFavoriteChanged(bool value)
    {
        try
        {
            if (DocumentRecord is not null)
            {
                DocumentRecord.IsFavorite = IsFavorite;
                _ = UpdateFavorites();
            }

            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage()
            {
                DocumentUpdateType = DocumentUpdateType.Favorites,
                Path = Path,
                UpdateFavoriteFolder = IsFavorite
            });
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(OnIsFavoriteChanged));
        }
    }

    /// <summary>
    /// The favourites record is updated through the documents service before the local metadata is
    /// saved. A failure in either step is logged, never rethrown.
    /// </summary>
    private async Task UpdateFavorites()
    {
        try
        {
            await _documentsService.UpdateFavoritesRecord(DocumentRecord);
            await UpdateMetadata();
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(UpdateFavorites));
        }
    }

    /// <summary>
    /// Catches and logs every failure, so callers continue as if the save succeeded.
    /// </summary>
    private async Task UpdateMetadata()
    {
        try
        {
            await _localMetadataRepository.UpdateMetadata(DocumentRecord);
        }
        catch (Exception ex)
        {
            _logger.LogExceptCancelledException(ex, nameof(UpdateMetadata));
        }
    }

    /// <summary>
    /// Clears the search text before the base class handles the back request and returns its
    /// result.
    /// </summary>
    public override bool NavigateBackRequest()
    {
        SearchText = null;

        return base.NavigateBackRequest();
    }
}
