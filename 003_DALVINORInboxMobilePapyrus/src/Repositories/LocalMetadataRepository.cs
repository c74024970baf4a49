/*
 * Acts as a thin facade over four table wrappers: document metadata, folder metadata, page text
 * and pending favorite changes. Single-record and bulk create, update, list and clear calls pass
 * straight through. Beyond that, it deletes page rows by document id and runs case-insensitive
 * page text searches. It also syncs local favorite flags with a favorites model and queues
 * favorite toggles as unsent records, keeping only the latest action per document id or folder
 * path.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public class LocalMetadataRepository : ILocalMetadataRepository
{
    private readonly DocumentMetadataDatabase _documentMetadataDatabase;

    private readonly FolderMetadataDatabase _folderMetadataDatabase;

    private readonly DocumentPageDatabase _documentPageDatabase;

    private readonly UnsentFavoritesDatabase _unsentFavoritesDatabase;

    public LocalMetadataRepository(
        DocumentMetadataDatabase documentMetadataDatabase,
        FolderMetadataDatabase folderMetadataDatabase,
        DocumentPageDatabase documentPageDatabase,
        UnsentFavoritesDatabase unsentFavoritesDatabase)
    {
        _documentMetadataDatabase = documentMetadataDatabase;
        _documentPageDatabase = documentPageDatabase;
        _folderMetadataDatabase = folderMetadataDatabase;
        _unsentFavoritesDatabase = unsentFavoritesDatabase;
    }

    public async Task<List<DocumentMetadataRecord>> ReadDocumentMetadata()
    {
        return await _documentMetadataDatabase.List();
    }

    public async Task<List<FolderMetadataRecord>> ReadFolderMetadata()
    {
        return await _folderMetadataDatabase.List();
    }

    public async Task<List<DocumentPageRecord>> ReadPageMetadata()
    {
        return await _documentPageDatabase.List();
    }

    public async Task CreateMetadata(DocumentMetadataRecord document)
    {
        await _documentMetadataDatabase.Create(document);
    }

    public async Task CreateMetadata(FolderMetadataRecord folder)
    {
        await _folderMetadataDatabase.Create(folder);
    }

    public async Task CreateMetadata(DocumentPageRecord page)
    {
        await _documentPageDatabase.Create(page);
    }

    /// <summary>
    /// Bulk overloads hand the whole sequence to BulkInsert in one call rather than looping over
    /// Create.
    /// </summary>
    public async Task CreateMetadata(IEnumerable<DocumentMetadataRecord> documents)
    {
        await _documentMetadataDatabase.BulkInsert(documents);
    }
        
    public async Task CreateMetadata(IEnumerable<FolderMetadataRecord> folders)
    {
        await _folderMetadataDatabase.BulkInsert(folders);
    }

    public async Task CreateMetadata(IEnumerable<DocumentPageRecord> pages)
    {
        await _documentPageDatabase.BulkInsert(pages);
    }

    public async Task UpdateMetadata(DocumentMetadataRecord document)
    {
        await _documentMetadataDatabase.Update(document);
    }

    public async Task UpdateMetadata(FolderMetadataRecord folder)
    {
        await _folderMetadataDatabase.Update(folder);
    }

    /// <summary>
    /// The parameterless Delete methods empty their whole table; the overloads with arguments
    /// remove only the given record or pages.
    /// </summary>
    public async Task DeleteDocumentMetadata()
    {
        await _documentMetadataDatabase.Clear();
    }

    public async Task DeleteFolderMetadata()
    {
        await _folderMetadataDatabase.Clear();
    }

    public async Task DeletePageMetadata()
    {
        await _documentPageDatabase.Clear();
    }

    public async Task DeleteDocumentMetadata(DocumentMetadataRecord document)
    {
        await _documentMetadataDatabase.Delete(document);
    }

    public async Task DeleteFolderMetadata(FolderMetadataRecord folder)
    {
        await _folderMetadataDatabase.Delete(folder);
    }

    /// <summary>
    /// Removes every page row whose DocumentId is in the given array, in a single delete call.
    /// </summary>
    public async Task DeletePageMetadata(string[] ids)
    {
        var conn = await _documentPageDatabase.GetTableQuery();
        // Enumerable.Contains, which sqlite-net turns into an IN list (an array's own Contains
        // binds to a span that it cannot translate).
        await conn.DeleteAsync(x => Enumerable.Contains(ids, x.DocumentId));
    }

    public async Task<IEnumerable<DocumentPageRecord>> FindMetadataForText(string text, int searchLimit, CancellationToken token)
    {
        return await _documentPageDatabase.FindIgnoreCase(text, searchLimit);
    }

    /// <summary>
    /// Narrows the search to pages of the given documents by passing their Id values as an array;
    /// the other overload searches all pages.
    /// </summary>
    public async Task<IEnumerable<DocumentPageRecord>> FindMetadataForText(string text, int searchLimit, IEnumerable<DocumentMetadataRecord> documentIds, CancellationToken token)
    {
        return await _documentPageDatabase.FindIgnoreCase(text, searchLimit, documentIds.Select(x => x.Id).ToArray());
    }

    /// <summary>
    /// Brings local favorite flags in line with favoritesModel. Documents come from the passed view
    /// models and folders are read from the database. A row is written only when its flag actually
    /// changes.
    /// </summary>
    public async Task AssignUpdatedFavorites(FavoritesModel favoritesModel, List<DocumentViewModel> _documents)
    {
        foreach (DocumentViewModel document in _documents)
        {
            var oldFavorites = document.IsFavorite;
            // A null Files list makes the comparison null, which "== true" turns into false, so
            // every document is then treated as not a favorite; a null Folders list does the same
            // for folders below.
            var isFavorite = favoritesModel.Files?.Contains(document.DocumentRecord.Id) == true;

            if (oldFavorites != isFavorite)
            {
                // Both the record and the view model are updated, the view model through its
                // no-propagation variant, and then the record is persisted.
                document.DocumentRecord.IsFavorite = isFavorite;
                document.UpdateFavoritesNoPropagation(isFavorite);
                await _documentMetadataDatabase.Update(document.DocumentRecord);
            }
        }

        var folders = await ReadFolderMetadata();

        foreach (FolderMetadataRecord folder in folders)
        {
            var oldFolderFavorite = folder.IsFavorite;
            var isFavorite = favoritesModel?.Folders?.Contains(folder.FolderPath) == true;

            if (oldFolderFavorite != isFavorite)
            {
                folder.IsFavorite = isFavorite;
                await _folderMetadataDatabase.Update(folder);
            }
        }
    }

    /// <summary>
    /// Returns every pending favorite change held in the unsent table.
    /// </summary>
    public async Task<List<UnsentFavoritesRecord>> LoadFavorites()
    {
        return await _unsentFavoritesDatabase.List();
    }

    /// <summary>
    /// Deletes any pending entry whose Value equals this document id first, so at most one unsent
    /// action remains per value; a favorite followed by an unfavorite leaves just Unfavorite. The
    /// action comes from the record's current IsFavorite, so that flag must already be set before
    /// this call.
    /// </summary>
    public async Task SaveFavorites(DocumentMetadataRecord documentMetadataRecord)
    {
        var conn = await _unsentFavoritesDatabase.GetTableQuery();
        await conn.DeleteAsync(x => x.Value == documentMetadataRecord.Id);

        var record = new UnsentFavoritesRecord
        {
            RecordType = FavoritesRecordType.Document,
            Value = documentMetadataRecord.Id,
            FavoritesRecordAction = documentMetadataRecord.IsFavorite ? FavoritesRecordAction.Favorite : FavoritesRecordAction.Unfavorite
        };

        await _unsentFavoritesDatabase.Create(record);
    }

    /// <summary>
    /// Uses the same replace-then-insert steps as the document overload, keyed by FolderPath and
    /// tagged as a Folder record.
    /// </summary>
    public async Task SaveFavorites(FolderMetadataRecord folderMetadataRecord)
    {
        var conn = await _unsentFavoritesDatabase.GetTableQuery();
        await conn.DeleteAsync(x => x.Value == folderMetadataRecord.FolderPath);

        var record = new UnsentFavoritesRecord
        {
            RecordType = FavoritesRecordType.Folder,
            Value = folderMetadataRecord.FolderPath,
            FavoritesRecordAction = folderMetadataRecord.IsFavorite ? FavoritesRecordAction.Favorite : FavoritesRecordAction.Unfavorite
        };

        await _unsentFavoritesDatabase.Create(record);
    }

    /// <summary>
    /// Empties the pending-changes table after the queued actions are no longer needed.
    /// </summary>
    public async Task ClearUnsentFavorites()
    {
        await _unsentFavoritesDatabase.Clear();
    }
}
