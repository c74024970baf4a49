/*
 * Keeps the locally stored document metadata in step with the remote metadata source, and passes
 * favorite changes and document parsing on to their repositories and services. A refresh does a
 * full rebuild on the first call of a session and an incremental merge after that. Both paths
 * re-check connectivity first and return the local list, or nothing, when offline. The merge
 * compares the lists on the thread pool, then updates or inserts each remote record. Removal of
 * stale local records and their cached files is handed to the queue service, so the caller does
 * not wait for deletions.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public class DocumentsService        
{
    private readonly QueueService _queueService;
    private readonly UserSessionService _userSessionService;
    private readonly ILocalFileRepository _localFileRepository;
    private readonly IInternetStateProvider _internetStateProvider;
    private readonly ILocalMetadataRepository _localMetadataRepository;
    private readonly IRemoteMetadataRepository _remoteMetadataRepository;
    private readonly IDocumentParseService _documentParseService;


    public DocumentsService(QueueService queueService, UserSessionService userSessionService, ILocalFileRepository localFileRepository, IInternetStateProvider internetStateProvider, ILocalMetadataRepository localMetadataRepository, IRemoteMetadataRepository remoteMetadataRepository, IDocumentParseService documentParseService)
	{
		_queueService = queueService;
		_userSessionService = userSessionService;
		_localFileRepository = localFileRepository;
		_internetStateProvider = internetStateProvider;
		_localMetadataRepository = localMetadataRepository;
		_remoteMetadataRepository = remoteMetadataRepository;
		_documentParseService = documentParseService;
	}

	/// <summary>
	/// The session flag is cleared only after CreateData returns normally, so a cancellation or
	/// exception leaves it set and the next call rebuilds again. An offline rebuild returns an
	/// empty list but still clears the flag, so the following call goes through UpdateData.
	/// </summary>
	public async Task<DocumentsUpdateResult> TryRefreshDocumentsListAsync(CancellationToken cancellationToken)
	{
		if (_userSessionService.IsNewSession)
		{
            var result = await CreateData(cancellationToken);
            _userSessionService.IsNewSession = false;
            return result;
        }
		
            return await UpdateData(cancellationToken);
	}

	/// <summary>
	/// When online, this deletes every local file and all document, folder, page and
	/// unsent-favorite metadata. It then stores the fetched remote list as new records built with
	/// AsDocument(false). When offline it returns an empty list and leaves local storage untouched.
	/// </summary>
	private async Task<DocumentsUpdateResult> CreateData(CancellationToken cancellationToken)
	{
		await _internetStateProvider.InvalidateOnlineStateAsync();
		if (!_internetStateProvider.IsOnline)
		{
			return new DocumentsUpdateResult
			{
				Documents = []
			};
		}
	
		// This check runs before the wipe, so a call cancelled here loses no local data. The check
		// after the fetch comes after the wipe, so cancelling there leaves local storage empty.
		cancellationToken.ThrowIfCancellationRequested();
	
		_localFileRepository.DeleteAllDocuments();
		await Task.WhenAll([
			_localMetadataRepository.ClearUnsentFavorites(),
			_localMetadataRepository.DeleteDocumentMetadata(),
			_localMetadataRepository.DeleteFolderMetadata(),
			_localMetadataRepository.DeletePageMetadata()
		]);
		
		var newData = await _remoteMetadataRepository.FetchMetadata();
		cancellationToken.ThrowIfCancellationRequested();
		var docs = newData.Select(x => x.AsDocument(false)).ToList();
	
		await _localMetadataRepository.CreateMetadata(docs);
		return new DocumentsUpdateResult
        {
            Documents = docs
        };
	}

    private async Task<DocumentsUpdateResult> UpdateData(CancellationToken cancellationToken)
	{
	    var localData = await _localMetadataRepository.ReadDocumentMetadata();
	
	    await _internetStateProvider.InvalidateOnlineStateAsync();
	    if (!_internetStateProvider.IsOnline)
		{
			return new DocumentsUpdateResult
			{
				Documents = localData,
			};
		}
	    
	    cancellationToken.ThrowIfCancellationRequested();
	
		
		var remoteData = await _remoteMetadataRepository.FetchMetadata();
	    cancellationToken.ThrowIfCancellationRequested();
	
	    // When nothing differs, the local list is returned with RequiresUpdate set to false and
	    // nothing is written.
	    if (!await DataHasUpdates(localData, remoteData, cancellationToken))
		{
			return new DocumentsUpdateResult
            {
                RequiresUpdate = false,
				Documents = localData
			};
		}
	
	    // Each matched local record is removed from localData during the merge, so afterwards
	    // localData holds only ids the remote source no longer returns. Example: local ids {1,2,3}
	    // and remote ids {2,4} update 2 in place and create 4 with AsDocument(true); 1 and 3 are
	    // left for deletion.
	    var docs = new List<DocumentMetadataRecord>();
		foreach (var remoteRecord in remoteData)
		{
			var localRecord = localData.FirstOrDefault(x => x.DocumentId == remoteRecord.DocumentId);
			if (localRecord != null)
			{
				localData.Remove(localRecord);
				localRecord.UpdateRecord(remoteRecord);
				await _localMetadataRepository.UpdateMetadata(localRecord);
			}
		    else
		    {
				localRecord = remoteRecord.AsDocument(true);
				await _localMetadataRepository.CreateMetadata(localRecord);
		    }
			docs.Add(localRecord);
			
			cancellationToken.ThrowIfCancellationRequested();
		}
	
		// Deletion runs as a queued task, so the returned list is available before the stale
		// records' cached files, document metadata and page metadata (selected by record Id) are
		// removed. Records without a file location only have their metadata deleted.
		_queueService.EnqueueTask(async () =>
		{
			if (!localData.Any())
			{
				return;
			}
			foreach (var localRecord in localData)
			{
				if (!string.IsNullOrEmpty(localRecord.FileLocation))
				{
					var filePath = _localFileRepository.GetCachedFilePath(localRecord.FileLocation);
					await _localFileRepository.DeleteFile(filePath);
				}
				await _localMetadataRepository.DeleteDocumentMetadata(localRecord);
			}
				
			await _localMetadataRepository.DeletePageMetadata(localData.Select(x => x.Id).ToArray());
		});
		return new DocumentsUpdateResult
        {
            Documents = docs
        };
	}
    
	/// <summary>
	/// Parses the file at the path in the save response and passes the record's Type and the
	/// progress callback through to the parse service.
	/// </summary>
	public List<PageParseResult> ParseDocument(
        DocumentMetadataRecord documentMetadataRecord,
        DocumentSaveResponse documentSaveResponse,
        Action<OperationProgress> updateTracker,
        CancellationToken token)
	{
		var pages = _documentParseService.ParseDocument(
            documentSaveResponse.FilePath,
			updateTracker,
			documentMetadataRecord.Type,
			token);

		return pages;
	}

	/// <summary>
	/// After a fresh connectivity check, an offline change is only saved locally. When online,
	/// IsFavorite decides whether the favorite is set or deleted remotely, and nothing is written
	/// locally. The folder overload below follows the same flow.
	/// </summary>
	public async Task UpdateFavoritesRecord(DocumentMetadataRecord documentMetadataRecord)
	{
		await _internetStateProvider.InvalidateOnlineStateAsync();
        if (!_internetStateProvider.IsOnline)
        {
            await _localMetadataRepository.SaveFavorites(documentMetadataRecord);
            return;
        }
        
        if (documentMetadataRecord.IsFavorite)
        {

	        await _remoteMetadataRepository.SetFavorites(documentMetadataRecord.AsFavorites());
            
        }
        else
        {
	        await _remoteMetadataRepository.DeleteFavorites(documentMetadataRecord.AsFavorites());
        }
        
	}

    public async Task UpdateFavoritesRecord(FolderMetadataRecord folderMetadataRecord)
    {
        await _internetStateProvider.InvalidateOnlineStateAsync();
        if (!_internetStateProvider.IsOnline)
        {
            await _localMetadataRepository.SaveFavorites(folderMetadataRecord);
            return;
        }

        if (folderMetadataRecord.IsFavorite)
        {

            await _remoteMetadataRepository.SetFavorites(folderMetadataRecord.AsFavorites());

        }
        else
        {
            await _remoteMetadataRepository.DeleteFavorites(folderMetadataRecord.AsFavorites());
        }
    }
    
    /// <summary>
    /// Returns true at the first difference found: either list is empty, the counts differ, a
    /// remote id has no local record, or HasDifferences reports a change for a pair. Example: local
    /// {1,2} and remote {1,3} return true at id 3. Each lookup is a linear scan, so the cost grows
    /// with the square of the list size.
    /// </summary>
    private async Task<bool> DataHasUpdates(List<DocumentMetadataRecord> localData, List<DocumentMetadataResponse> remoteData, CancellationToken cancellationToken) => await Task.Run(() =>
        {
            if (localData == null || localData.Count == 0)
            {
                return true;
            }
            if (remoteData == null || remoteData.Count == 0)
            {
                return true;
            }
            if (remoteData.Count != localData.Count)
            {
                return true;
            }

            cancellationToken.ThrowIfCancellationRequested();
            var remoteIds = remoteData.Select(x => x.DocumentId).ToArray();
            for (int i = 0; i < remoteIds.Length; i++)
            {
                var id = remoteIds[i];
                var localRecord = localData.FirstOrDefault(x => x.DocumentId == id);
                cancellationToken.ThrowIfCancellationRequested();
                if (localRecord == null)
                {
                    return true;
                }
                var remoteRecord = remoteData.FirstOrDefault(x => x.DocumentId == id);
                cancellationToken.ThrowIfCancellationRequested();
                if (remoteRecord == null)
                {
                    return true;
                }
                if (localRecord.HasDifferences(remoteRecord))
                {
                    return true;
                }
                
                cancellationToken.ThrowIfCancellationRequested();
            }
            return false;
        }
        );
}
