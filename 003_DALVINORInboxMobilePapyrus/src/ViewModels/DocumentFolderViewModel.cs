/*
 * Keeps a folder node in a document tree and turns its children's sizes, states and progress into
 * display values and subtitle text for the UI. Changes flow upward: each UpdateControls recomputes
 * this node and then calls the same method on Parent, so totals reach the root. The node also
 * talks over WeakReferenceMessenger. It receives DocumentUpdateMessage for paths under its own,
 * and it sends messages when selection, favorite state or a favorite folder's values change. Sync
 * start and stop go down to every child and are followed by a state refresh.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels
{
    public partial class DocumentFolderViewModel : ViewModelBase, IDocumentViewModelContainer, IRecipient<DocumentUpdateMessage>
    {
        public const string FavoritesFolder = "/Favorites";
        public const string Root = "/";

        /// <summary>
        /// The two folders in this array are never shown as favorites, whatever their metadata
        /// record says.
        /// </summary>
        private static string[] _specialFolders = { FavoritesFolder, Root };

        public virtual List<IDocumentViewModel> Documents { get; }

        public string Path { get; set; }
        public string OriginalPath { get; set; }

        public bool IsRoot => string.Equals(Path, Root);

        public int Priority { get; protected set; } = 1;
        /// <summary>
        /// Sums each child's own Count, so a subfolder adds all it holds rather than one.
        /// </summary>
        public int Count => Documents.Sum(x => x.Count);
        public int TotalSizeInBytes { get; set; }
        public int DownloadedSizeInBytes { get; set; }

        /// <summary>
        /// Only an exact count of 1 is singular; zero reads as "0 documents".
        /// </summary>
        private string DocumentWord => Count == 1 ? "document" : "documents";

        public DocumentFolderViewModel Parent { get; set; }

        [ObservableProperty] bool _isSelected;
        [ObservableProperty] bool _isNewDocument;
        [ObservableProperty] string _title = string.Empty;
        [ObservableProperty] string _subtitleStatus = string.Empty;
        [ObservableProperty] string _subtitileInfo = string.Empty;
        [ObservableProperty] DocumentState _documentState;
        [ObservableProperty] int _progress;

        [ObservableProperty] bool _isFavorite;
        [ObservableProperty] bool _hasFile;
        [ObservableProperty] int _downloadedSize;
        [ObservableProperty] string _sizeUnits = string.Empty;
        [ObservableProperty] int _totalSize;
        [ObservableProperty] DateTime _lastUpdated;
        [ObservableProperty] DateTime? _lastOpened;
        [ObservableProperty] string _icon;


        private FolderMetadataRecord _folderMetadataRecord;
        private readonly ILocalMetadataRepository _localMetadataRepository;
        private readonly DocumentsService _documentsService;

        protected readonly Infrastructure.Logger.ILogger _logger;

        public DocumentFolderViewModel(string path, ILocalMetadataRepository _localMetadataRepository, DocumentsService documentsService, Infrastructure.Logger.ILogger logger)
        {
            // Registers for DocumentUpdateMessage, so Receive starts getting messages before the
            // rest of the node is set up.
            WeakReferenceMessenger.Default.Register(this);

            this._localMetadataRepository = _localMetadataRepository;
            _documentsService = documentsService;
            if (path.Equals(Root))
            {
                Title = path;
            }
            else
            {
                // The title is the last path segment, e.g. "/a/b" splits to ["a","b"] and gives
                // "b".
                var split = path.Split(Root, StringSplitOptions.RemoveEmptyEntries);
                Title = split.Last();
            }

            Path = path;
            Documents = new List<IDocumentViewModel>();
            _logger = logger;
        }

        public void AssignFolder(FolderMetadataRecord folderMetadataRecord)
        {
            try
            {
                // The record must be stored before IsFavorite is set, because OnIsFavoriteChanged
                // writes to it.
                _folderMetadataRecord = folderMetadataRecord;
                // Assigning IsFavorite runs OnIsFavoriteChanged only when the value actually
                // changes.
                IsFavorite = !_specialFolders.Contains(Path) && _folderMetadataRecord.IsFavorite;
                UpdateControls();
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(AssignFolder)); }
        }

        public void UpdateControls()
        {
            try
            {
                TotalSizeInBytes = GetTotalSize();
                (TotalSize, SizeUnits) = FileSizeHelper.GetFileSize(TotalSizeInBytes);
                IsNewDocument = Documents?.Any(x => x.IsNewDocument) ?? false;

                UpdateState();

                // Recurses up to the root so every ancestor's totals and state include this
                // change.
                Parent?.UpdateControls();

                // When a favorite regular folder changes, a Progress message is sent for Root,
                // which Receive passes to the folder whose Path is "/".
                if (!IsRoot && Path != FavoritesFolder && IsFavorite)
                {
                    WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage
                    {
                        DocumentUpdateType = DocumentUpdateType.Progress,
                        Path = Root,
                        UpdateFavoriteFolder = true
                    });
                }
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(UpdateControls)); }
        }

        private void UpdateState()
        {
            try
            {
                if (Documents.Any(x => x.DocumentState == DocumentState.Updating))
                {
                    DocumentState = DocumentState.Updating;

                    // Children that stopped partway still count through their nonzero Progress.
                    // The set is never empty here, because at least one child is Updating.
                    // Example: progresses 40, 100 and 0 (updating) give 140 / 3 = 46 by integer
                    // division.
                    var updateableDocs = Documents.Where(x => x.DocumentState == DocumentState.Updating || x.Progress != 0);
                    var downloadedDocumentCount = Documents.Count(x => x.DocumentState == DocumentState.Ready);
                    var total = updateableDocs.Sum(x => x.Progress) / updateableDocs.Count();

                    // An unchanged percentage leaves the sizes and subtitle untouched.
                    if (Progress == total)
                    {
                        return;
                    }

                    Progress = total;
                    DownloadedSizeInBytes = GetDownloadedSize();
                    // The downloaded amount is estimated from the percentage in display units,
                    // e.g. TotalSize 20 at 46% gives (int)9.2 = 9. This is separate from the byte
                    // count computed just above.
                    DownloadedSize = (int)(TotalSize * (Progress / 100.0));

                    // Subtitle text is posted to the main thread. DocumentState is set on the
                    // calling thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        SubtitleStatus = $"Updating: ";
                        SubtitileInfo = $"{Progress}% - ({DownloadedSize}/{TotalSize} {SizeUnits}) - {downloadedDocumentCount}/{Count} {DocumentWord}";
                    });
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // A folder with no children shows today's date.
                        LastUpdated = Documents.Any() ? Documents.Max(x => x.LastUpdated) : DateTime.Today;

                        SubtitleStatus = $"Last update: ";
                        // The date is left out while any child is new.
                        SubtitileInfo = $"{(IsNewDocument ? string.Empty : GetDateString(LastUpdated))} - {Count} {DocumentWord}";
                    });

                    // Only when no child is Updating: one child needing an update marks the whole
                    // folder RequiresUpdate, otherwise it is Ready.
                    if (Documents.Any(x => x.DocumentState == DocumentState.RequiresUpdate))
                    {
                        DocumentState = DocumentState.RequiresUpdate;
                    }
                    else
                    {
                        DocumentState = DocumentState.Ready;
                    }
                }
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(UpdateState)); }
        }

        private int GetDownloadedSize()
        {
            // Ready children count with their full size and Updating children with what they have
            // downloaded so far. Children in any other state add nothing.
            var updated = Documents.Where(x => x.DocumentState == DocumentState.Ready);
            var updating = Documents.Where(x => x.DocumentState == DocumentState.Updating);

            return updated.Sum(x => x.TotalSizeInBytes) + updating.Sum(x => x.DownloadedSizeInBytes);
        }

        private int GetTotalSize()
        {
            return Documents.Sum(x => x.TotalSizeInBytes);
        }

        public void StartSyncronization()
        {
            try
            {
                // Starting is allowed only from RequiresUpdate, so a Ready or Updating folder
                // ignores the call.
                if (DocumentState != DocumentState.RequiresUpdate)
                {
                    return;
                }

                if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                {
                    SnackbarViewModel.Current.ShowNoInternetMessage();
                    return;
                }

                // Each child starts its own sync, and UpdateState then recomputes the folder state
                // from the children.
                Documents.ForEach(x => x.StartSyncronization());
                UpdateState();
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(StartSyncronization)); }
        }

        public void StopSyncronization()
        {
            try
            {
                // Stopping is allowed only while Updating.
                if (DocumentState != DocumentState.Updating)
                {
                    return;
                }

                Documents.ForEach(x => x.StopSyncronization());
                UpdateState();
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(StopSyncronization)); }
        }

        [RelayCommand]
        private void ItemTapped()
        {
            try
            {
                // Hands this folder to whoever handles navigation through the messenger.
                WeakReferenceMessenger.Default.Send(new ChangeFolderMessage
                {
                    NewFolder = this
                });
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(ItemTapped)); }
        }

        [RelayCommand]
        private void ItemProgressIconTapped()
        {
            try
            {
                // Tapping the progress icon toggles sync: it stops while Updating and starts when
                // an update is required. Ready does nothing.
                if (DocumentState == DocumentState.Updating)
                {
                    StopSyncronization();
                }
                else if (DocumentState == DocumentState.RequiresUpdate)
                {
                    StartSyncronization();
                }
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(ItemProgressIconTapped)); }
        }

        partial void OnIsSelectedChanged(bool value)
        {
            // The base Receive has no Selection case, so this message does not lead to
            // UpdateControls there.
            WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage
            {
                DocumentUpdateType = DocumentUpdateType.Selection,
                Path = Path
            });
        }

        partial void OnIsFavoriteChanged(bool value)
        {
            try
            {
                // Copies the new flag into the record before it is sent to the service and saved
                // locally.
                _folderMetadataRecord.IsFavorite = IsFavorite;
                // UpdateFavorites is started without awaiting it, so the Favorites message below
                // may go out before saving finishes.
                UpdateFavorites();

                WeakReferenceMessenger.Default.Send(new DocumentUpdateMessage
                {
                    DocumentUpdateType = DocumentUpdateType.Favorites,
                    Path = Root,
                    UpdateFavoriteFolder = true
                });
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(OnIsFavoriteChanged)); }
        }


        public virtual void Receive(DocumentUpdateMessage message)
        {
            try
            {
                // Handles only messages whose path begins with this folder's Path, e.g. "/a/b/c"
                // reaches "/", "/a" and "/a/b".
                if (!message.Path.StartsWith(Path))
                {
                    return;
                }

                // Favorites and Selection messages fall through the switch without any action
                // here.
                switch (message.DocumentUpdateType)
                {
                    case DocumentUpdateType.Progress:
                    case DocumentUpdateType.Size:
                    case DocumentUpdateType.New:
                    case DocumentUpdateType.State:
                        UpdateControls();
                        break;
                }
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(Receive)); }
        }

        public virtual IEnumerable<IDocumentViewModel> GetNodes()
        {
            // Returns the live child list, not a copy.
            return Documents;
        }

        public IEnumerable<DocumentViewModel> EnumerateDocuments()
        {
            // Lazily flattens the tree by asking each child for its own documents.
            foreach (var serverRecord in Documents)
            {
                foreach (var request in serverRecord.EnumerateDocuments())
                {
                    yield return request;
                }
            }
        }

        public void AddSubNode(IDocumentViewModel node)
        {
            try
            {
                Documents.Add(node);
                // Totals are refreshed before a child folder gets its Parent link. Only later
                // updates from that child reach this node through Parent.
                UpdateControls();

                if (node is DocumentFolderViewModel folder)
                {
                    folder.Parent = this;
                }
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(AddSubNode)); }
        }


        private async Task UpdateFavorites()
        {
            try
            {
                // The service record is updated first, then the same record is saved to the local
                // repository.
                await _documentsService.UpdateFavoritesRecord(_folderMetadataRecord);
                await UpdateValue();
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(UpdateFavorites)); }
        }

        private async Task UpdateValue()
        {
            try
            {
                // Exceptions from the save are caught here and passed to the logger, so
                // UpdateFavorites does not see them.
                await _localMetadataRepository.UpdateMetadata(_folderMetadataRecord);
            }
            catch (Exception ex) { _logger.LogExceptCancelledException(ex, nameof(UpdateValue)); }
        }
    }
}
