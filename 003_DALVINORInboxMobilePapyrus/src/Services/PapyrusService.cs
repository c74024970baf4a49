/*
 * Loads the document list, wraps each record in a DocumentViewModel, builds a folder tree from
 * document paths, and keeps favorites in step between the local store and the remote one.
 * InitializeServiceAsync is the entry point: it checks the enable callback, prepares the theme,
 * queue and user session, and, when online, runs UpdateMetadata once and then either starts
 * downloads at once or asks the user first, based on a 50 MB threshold. The cached _documents list
 * is the shared state: UpdateMetadata replaces it, LogoutAsync clears it, and the lookup and
 * hierarchy methods read it. Each metadata refresh first tries to push unsent local favorite
 * changes, then refreshes documents, then pulls remote favorites back into the local store.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.ExceptionServices;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services
{
	public class PapyrusService : IPapyrusService
    {
        /// <summary>
        /// Key of the root node in the folder dictionary; the upward path walk stops when the path
        /// equals it, and BuildHierarchy returns the node stored under it.
        /// </summary>
        const string ROOT_FOLDER_PATH = "/";
        /// <summary>
        /// Equals 50 × 1024 × 1024. At startup, sizes up to and including this value start syncing
        /// without asking, but ShowPopupIfMoreThanXMegaBytesToDownload returns only for sizes below
        /// it, so exactly 52428800 bytes syncs silently at startup yet prompts there.
        /// </summary>
        const int FIFTY_MEGABYTES = 52428800;

        private readonly IThemeResourceProvider _themeResourceProvider;
        private readonly IServiceProvider _serviceProvider;
        private readonly IFileService _fileService;
        private readonly QueueService _queueService;
        private readonly DocumentsService _documentsService;
        private readonly UserSessionService _userSessionService;
        private readonly IInternetStateProvider _internetStateProvider;
        private readonly IAuthorizationService _authorizationService;
        private readonly ILocalMetadataRepository _localMetadataRepository;
        private readonly IRemoteMetadataRepository _remoteMetadataRepository;
        private readonly IPopupService _popupService;
        private readonly IPreferencesService _preferencesService;
        private readonly ILogger _logger;

        /// <summary>
        /// Null before the first successful rebuild and after logout; GetDocumentViewModels treats
        /// null as a reason to load.
        /// </summary>
        private List<DocumentViewModel>? _documents;
        private bool _isApplicationEnabled;
        /// <summary>
        /// Each UpdateMetadata cancels the previous source before creating a new one, so a refresh
        /// still running gets its token cancelled when a newer one starts.
        /// </summary>
        private CancellationTokenSource _updateRequestCancellationTokenSource;

        public PapyrusService(
            IThemeResourceProvider themeResourceProvider,
            IServiceProvider serviceProvider,
            IFileService fileService,
            QueueService queueService,
            DocumentsService documentsService,
            UserSessionService userSessionService,
            IInternetStateProvider internetStateProvider,
            IAuthorizationService authorizationService,
            ILocalMetadataRepository localMetadataRepository,
            IRemoteMetadataRepository remoteMetadataRepository,
            IPreferencesService preferencesService,
            IPopupService popupService,
            ILogger logger)
        {
            _themeResourceProvider = themeResourceProvider;
            _serviceProvider = serviceProvider;
            _fileService = fileService;
            _queueService = queueService;
            _documentsService = documentsService;
            _userSessionService = userSessionService;
            _internetStateProvider = internetStateProvider;
            _authorizationService = authorizationService;
            _localMetadataRepository = localMetadataRepository;
            _remoteMetadataRepository = remoteMetadataRepository;
            _preferencesService = preferencesService;
            _popupService = popupService;
            _logger = logger;
        }

        /// <summary>
        /// Set in InitializeServiceAsync before the first metadata update and reset by LogoutAsync,
        /// so further initialize calls in the same session skip the sync block.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public async Task InitializeServiceAsync(Func<Task<bool>> isApplicationEnabledCallback)
        {
            try
            {
                // If the callback throws, the catch below logs it and nothing else is set up.
                _isApplicationEnabled = await isApplicationEnabledCallback();

                if (_isApplicationEnabled)
                {
                    // theming stuff
                    ThemeViewModel.Initialize(_themeResourceProvider);

                    // The queue is started before the session and documents, because document view
                    // models and BuildHierarchy enqueue work on it.
                    _queueService.Init(4);

                    // ensure user session is initialized
                    await _userSessionService.Init();

                    // if we are online, run sync procedure
                    await _internetStateProvider.InvalidateOnlineStateAsync();
                    // The flag is set before awaiting UpdateMetadata, so a second initialize call
                    // during the update does not sync again; when offline it stays false and a
                    // later call can retry.
                    if (!IsInitialized && _internetStateProvider.IsOnline)
                    {
                        // when we are online - update/sync folders!
                        IsInitialized = true;
                        await UpdateMetadata();

                        // show popup if needed:
                        // if there is more than 50Mb of data to download - ask to start the download now
                        var isInitialScreenShown = _userSessionService.IsInitialScreenShown;
                        // Counts only documents in RequiresUpdate; for example, three such
                        // documents of 20 MB each give 60 MB, which is over the threshold and
                        // leads to the popup branch.
                        var bytesToDownload = CountBytesToDownload();

                        // Zero bytes also lands here, so when nothing needs an update every
                        // document still gets StartSyncronization called.
                        if (bytesToDownload <= FIFTY_MEGABYTES)
                        {
                            _documents?.ForEach(x => x.StartSyncronization());
                        }
                        else if (!isInitialScreenShown)
                        {
                            // The prompt is shown at most once per session flag; when the flag is
                            // already set and more than 50 MB is pending, nothing starts here and
                            // ShowPopupIfMoreThanXMegaBytesToDownload can ask later.
                            var shouldSync = await ShowStartTheDownloadPopup(bytesToDownload);

                            // The flag is set whatever the user answers, so choosing "Later" also
                            // suppresses this startup prompt next time.
                            _userSessionService.IsInitialScreenShown = true;

                            if (shouldSync)
                            {
                                _documents.ForEach(x => x.StartSyncronization());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(InitializeServiceAsync));
            }
        }

        public async Task LogoutAsync()
        {
            try
            {
                // Syncing is stopped before the list is dropped, so the old view models do not
                // keep downloading after logout.
                _documents?.ForEach(x => x.StopSyncronization());
                _documents = null;

                await _queueService.Stop();
                // Resetting the flag lets the next InitializeServiceAsync run the sync block again
                // for the new user.
                IsInitialized = false;

                await _localMetadataRepository.ClearUnsentFavorites(); // favorite-unfavorite records are tied to the user!
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(LogoutAsync));
            }
        }

        /// <summary>
        /// Returns without a popup when offline, when no document list is loaded yet, when any
        /// document is already updating, or when less than 50 MB is pending. Unlike startup, it
        /// neither reads nor sets IsInitialScreenShown, so it can ask each time it is called.
        /// </summary>
        public async Task ShowPopupIfMoreThanXMegaBytesToDownload()
        {
            try
            {
                await _internetStateProvider.InvalidateOnlineStateAsync();

                if (!_internetStateProvider.IsOnline)
                {
                    return;
                }

                if (_documents == null)
                {
                    return;
                }

                // A document in the Updating state means a download is already running, so the
                // user is not asked again.
                if (_documents.Any(x => x.DocumentState == DocumentState.Updating))
                {
                    return;
                }

                var bytesToDownload = CountBytesToDownload();
                if (bytesToDownload < FIFTY_MEGABYTES)
                {
                    return;
                }

                var shouldStartTheDownload = await ShowStartTheDownloadPopup(bytesToDownload);

                if (shouldStartTheDownload)
                {
                    _documents.ForEach(x => x.StartSyncronization());
                }
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(ShowPopupIfMoreThanXMegaBytesToDownload));
            }
        }

        private int CountBytesToDownload()
        {
            // A null or empty list yields 0, which ShowStartTheDownloadPopup treats as nothing to
            // ask about.
            return _documents == null || !_documents.Any()
                ? 0
                : _documents.Where(x => x.DocumentState == DocumentState.RequiresUpdate).Sum(x => x.TotalSizeInBytes);
        }

        private async Task<bool> ShowStartTheDownloadPopup(int bytesToDownload)
        {
            // Zero or negative sizes return false without showing anything.
            if (bytesToDownload <= 0)
            {
                return false;
            }

            var (totalSize, displayUnit) = FileSizeHelper.GetFileSize(bytesToDownload);

            // A "B" unit is written as "bytes"; any other unit gets an "s" appended, so a helper
            // result of "MB" is shown as "MBs".
            var totalSizeLabel = totalSize + " " + (displayUnit == "B" ? "bytes" : displayUnit + "s");

            return await _popupService.ShowConfirmationPopup(
                "There is " + totalSizeLabel + " of data that is needed to be downloaded to provide you with the latest updates of PDF-documents within the application. Would you like to start the download now?",
                "Welcome!",
                "Download",
                "Later",
                true);
        }

        /// <summary>
        /// The result can still be null if the refresh failed before the list was first built,
        /// because UpdateMetadata logs errors instead of throwing.
        /// </summary>
        public async Task<List<DocumentViewModel>> GetDocumentViewModels(bool forceUpdate)
        {
            if (_documents == null | forceUpdate)
            {
                await UpdateMetadata();
            }

            return _documents;
        }

        /// <summary>
        /// Builds the tree by walking each document's path upward, then pairs every folder path
        /// with a stored folder metadata record. Matched records are removed from the working list;
        /// missing ones are created as non-favorite. The records left over belong to folders that
        /// no longer exist and are deleted later on the queue.
        /// </summary>
        public async Task<DocumentFolderViewModel> BuildHierarchy(List<DocumentViewModel> input)
        {
            var favoriteFolders = await _localMetadataRepository.ReadFolderMetadata();
            var folderNodes = new Dictionary<string, DocumentFolderViewModel>();
            // The root node gets the full input list and the shared dictionary, which
            // GetDocumentsAsHierarchy fills in.
            folderNodes.Add(ROOT_FOLDER_PATH, new RootDocumentFolderViewModel(ROOT_FOLDER_PATH, input, folderNodes, _localMetadataRepository, _documentsService, _logger));

            foreach (var inputItem in input)
            {
                GetDocumentsAsHierarchy(inputItem, folderNodes);
            }

            foreach (var folderNodeKey in folderNodes.Keys)
            {
                // Matching uses exact path equality; if two records share a path, only the first
                // is removed here, and the extra one stays in the list and is deleted by the
                // queued task.
                var localFolder = favoriteFolders.FirstOrDefault(x => x.FolderPath == folderNodeKey);
                if (localFolder != null)
                {
                    favoriteFolders.Remove(localFolder);
                }
                else
                {
                    localFolder = new FolderMetadataRecord()
                    {
                        FolderPath = folderNodeKey,
                        IsFavorite = false
                    };
                    // Records are created one at a time and awaited before the next folder is
                    // processed.
                    await _localMetadataRepository.CreateMetadata(localFolder);
                }

                // The root is in the dictionary too, so it also gets a record, keyed by "/".
                folderNodes[folderNodeKey].AssignFolder(localFolder);
            }

            // queue to delete local folder records that no longer match any folder
            _queueService.EnqueueTask(async () =>
            {
                // This runs on the queue after BuildHierarchy has returned, using the captured
                // leftover list.
                if (!favoriteFolders.Any())
                {
                    return;
                }

                foreach (var folder in favoriteFolders)
                {
                    await _localMetadataRepository.DeleteFolderMetadata(folder);
                }
            });

            return folderNodes[ROOT_FOLDER_PATH];
        }

        /// <summary>
        /// Links one document into the tree. Starting at the document, it creates a node for each
        /// missing folder on the way up and chains each node under its parent. It stops at the
        /// first folder already in the dictionary, or else attaches the topmost new node to the
        /// root. For example, a document in folder B inside A creates B and A and links
        /// document→B→A→root; a second document in B just joins B and stops.
        /// </summary>
        private void GetDocumentsAsHierarchy(
            IDocumentViewModel documentViewModel,
            Dictionary<string, DocumentFolderViewModel> folderNodes)
        {
            IDocumentViewModel laseFolderNode = documentViewModel;
            var path = documentViewModel.Path;

            // Paths are required to reach exactly "/" through ParentPathWithout; otherwise this
            // loop has no end condition.
            while (!path.Equals(ROOT_FOLDER_PATH))
            {
                if (folderNodes.ContainsKey(path))
                {
                    if (laseFolderNode != null)
                    {
                        folderNodes[path].AddSubNode(laseFolderNode);
                    }

                    // Null marks the chain as attached, so the root attachment below is skipped.
                    laseFolderNode = null;
                    break;
                }

                var localFolder = new DocumentFolderViewModel(path, _localMetadataRepository, _documentsService, _logger);
                if (laseFolderNode != null)
                {
                    localFolder.AddSubNode(laseFolderNode);
                }

                folderNodes.Add(path, localFolder);
                // Steps one folder up by cutting this folder's title out of the path and trimming
                // the trailing separator. Only the last occurrence of the title is cut.
                path = path.ParentPathWithout(localFolder.Title);
                // The new folder becomes the child to attach at the next level up.
                laseFolderNode = localFolder;
            }

            // Reached only when the walk reached the root without finding an existing folder.
            if (laseFolderNode != null)
            {
                folderNodes[ROOT_FOLDER_PATH].AddSubNode(laseFolderNode);
            }
        }

#pragma warning disable CS8602 // Dereference of a possibly null reference.
        private async Task UpdateMetadata()
        {
            // Cancelling first means the older call's token is cancelled, and only the newest
            // call's token stays live.
            _updateRequestCancellationTokenSource?.Cancel();
            _updateRequestCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // update reomte storages first
                await UpdateRemoteFavoirites();

                // Local favorite changes are pushed before this refresh and remote favorites are
                // pulled after it, so the pull reflects what was just sent.
                var updateResult = await _documentsService.TryRefreshDocumentsListAsync(_updateRequestCancellationTokenSource.Token);

                // View models are rebuilt when the service reports changes or no list exists yet;
                // otherwise the existing ones are kept along with their sync state.
                if (updateResult.RequiresUpdate || _documents == null)
                {
                    Guid[] updatingIds = null;
                    if (_documents is not null && _documents.Any())
                    {
                        // Downloads in progress are remembered by document id before all old view
                        // models are stopped, so only those downloads restart after the rebuild;
                        // other documents are left stopped.
                        updatingIds = _documents.Where(x => x.DocumentState == DocumentState.Updating).Select(x => x.GetInnerDocumentId()).ToArray();
                        _documents.ForEach(x => x.StopSyncronization());
                    }

                    // Each new view model receives this service as well as the shared queue and
                    // repositories.
                    _documents = updateResult.Documents.Select(x => new DocumentViewModel(_fileService, _queueService, this, x, _localMetadataRepository, _documentsService, _logger)).ToList();

                    if (updatingIds is not null && updatingIds.Any() && _documents != null)
                    {
                        foreach (var add in _documents.Where(x => updatingIds.Contains(x.DocumentRecord.DocumentId)))
                        {
                            add.StartSyncronization();
                        }
                    }

                }

                // Runs even when nothing was rebuilt, applying remote favorites to the current
                // list.
                await UpdateLocalFavorites(_documents);
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(UpdateMetadata));
            }
        }
#pragma warning restore

        /// <summary>
        /// The page is returned before the view model finishes initializing, because Initialize is
        /// only scheduled on the main thread and is not awaited.
        /// </summary>
        public PapyrusMainPage GetMainPapyrusPage(FlyoutPage flyoutPage)
        {
            var vm = _serviceProvider.GetService<DocumentsListViewModel>();

            WeakReferenceMessenger.Default.Send(new RefreshOfflineNotificationsMessage());

            vm.FlyoutPage = flyoutPage;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await vm.Initialize();
            });

            return new PapyrusMainPage(vm);
        }

        public bool HasCachedMetadata()
        {
            // Reports the session's initial-screen flag, which InitializeServiceAsync sets after
            // showing the startup prompt.
            return _userSessionService.IsInitialScreenShown;
        }

        public DocumentViewModel? GetDocumentByLink(string url)
        {
            // Uses a case-insensitive substring match, so the first document whose OriginalPath
            // appears anywhere in the url wins; when one path contains another, list order
            // decides. Returns null when no list is loaded.
            return _documents?.FirstOrDefault(x => url.Contains(x.OriginalPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Skipped when offline; otherwise remote favorites are fetched and applied to local
        /// records for the given documents.
        /// </summary>
        private async Task UpdateLocalFavorites(List<DocumentViewModel> documents)
        {
            await _internetStateProvider.InvalidateOnlineStateAsync();
            if (!_internetStateProvider.IsOnline)
            {
                return;
            }

            try
            {
                var favorites = await _remoteMetadataRepository.GetFavorites();

                await _localMetadataRepository.AssignUpdatedFavorites(favorites, documents);
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(UpdateLocalFavorites));
            }
        }

        private async Task UpdateRemoteFavoirites()
        {
            await _internetStateProvider.InvalidateOnlineStateAsync();
            if (!_internetStateProvider.IsOnline)
            {
                return;
            }

            try
            {
                // The delta holds unsent local favorite and unfavorite actions for documents and
                // folders; an empty delta sends nothing.
                var favoritesDelta = await _localMetadataRepository.LoadFavorites();
                if (favoritesDelta is null || !favoritesDelta.Any())
                {
                    return;
                }

                var favoritesSendRequest = new FavoritesModel();
                favoritesSendRequest.Files.AddRange(favoritesDelta.Where(x => x.RecordType == FavoritesRecordType.Document && x.FavoritesRecordAction == FavoritesRecordAction.Favorite).Select(x => x.Value));
                favoritesSendRequest.Folders.AddRange(favoritesDelta.Where(x => x.RecordType == FavoritesRecordType.Folder && x.FavoritesRecordAction == FavoritesRecordAction.Favorite).Select(x => x.Value));

                var favoritesDeleteRequest = new FavoritesModel();
                favoritesDeleteRequest.Files.AddRange(favoritesDelta.Where(x => x.RecordType == FavoritesRecordType.Document && x.FavoritesRecordAction == FavoritesRecordAction.Unfavorite).Select(x => x.Value));
                favoritesDeleteRequest.Folders.AddRange(favoritesDelta.Where(x => x.RecordType == FavoritesRecordType.Folder && x.FavoritesRecordAction == FavoritesRecordAction.Unfavorite).Select(x => x.Value));

                var isFavoritesUpdatedSuccesfully = false;
                // Each request is sent only if it has entries, so a delta of only unfavorites
                // makes a single delete call.
                if (favoritesSendRequest.Any)
                {
                    isFavoritesUpdatedSuccesfully = await _remoteMetadataRepository.SetFavorites(favoritesSendRequest);
                }

                if (favoritesDeleteRequest.Any)
                {
                    var isDeletedSuccesfully = await _remoteMetadataRepository.DeleteFavorites(favoritesDeleteRequest);
                    // Send OK and delete failed gives false; no send request and delete OK gives
                    // true; both OK gives true.
                    isFavoritesUpdatedSuccesfully = isDeletedSuccesfully && (!favoritesSendRequest.Any || isFavoritesUpdatedSuccesfully);
                }

                // True only when every request made succeeded, so unsent records are kept if any
                // request failed.
                if (isFavoritesUpdatedSuccesfully)
                {
                    await _localMetadataRepository.ClearUnsentFavorites();
                }
            }
            catch (Exception ex)
            {
                _logger.LogExceptCancelledException(ex, nameof(UpdateRemoteFavoirites));
            }
        }
    }
}
