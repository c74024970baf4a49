/*
 * Contract for locally stored metadata of documents, folders and pages. It offers create, read and
 * delete for each kind and update for documents and folders, text search over page records, and a
 * store of favorites changes not yet sent. The bulk and single-record overloads of CreateMetadata
 * share one name and are chosen by argument type.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public interface ILocalMetadataRepository
{
    // Read 
    Task<List<DocumentMetadataRecord>> ReadDocumentMetadata();

    Task<List<FolderMetadataRecord>> ReadFolderMetadata();
    Task<List<DocumentPageRecord>> ReadPageMetadata();

    // Create
    Task CreateMetadata(IEnumerable<DocumentMetadataRecord> documents);
    Task CreateMetadata(IEnumerable<FolderMetadataRecord> folders);
    Task CreateMetadata(IEnumerable<DocumentPageRecord> pages);
    Task CreateMetadata(DocumentMetadataRecord document);
    Task CreateMetadata(FolderMetadataRecord folder);
    Task CreateMetadata(DocumentPageRecord page);
    
    // Update
    Task UpdateMetadata(DocumentMetadataRecord document);
    Task UpdateMetadata(FolderMetadataRecord folder);
    
    // Delete
    Task DeleteDocumentMetadata();
    Task DeleteFolderMetadata();
    Task DeletePageMetadata();

    Task DeleteDocumentMetadata(DocumentMetadataRecord document);
    Task DeleteFolderMetadata(FolderMetadataRecord folder);
    Task DeletePageMetadata(string[] ids);

    //  Search
    Task<IEnumerable<DocumentPageRecord>> FindMetadataForText(string text, int searchLimit, CancellationToken token);
    /// <summary>
    /// The second overload also takes the documents to search within; both overloads take a result
    /// limit and a cancellation token.
    /// </summary>
    Task<IEnumerable<DocumentPageRecord>> FindMetadataForText(string text, int searchLimit, IEnumerable<DocumentMetadataRecord> documentIds, CancellationToken token);
    
    // Unsent Favorites
    Task AssignUpdatedFavorites(FavoritesModel favoritesModel, List<DocumentViewModel> _documents);
    /// <summary>
    /// Unsent favorites are saved per document or folder record, loaded as UnsentFavoritesRecord
    /// items, and cleared all together.
    /// </summary>
    Task<List<UnsentFavoritesRecord>> LoadFavorites();
    Task SaveFavorites(DocumentMetadataRecord documentMetadataRecord);
    Task SaveFavorites(FolderMetadataRecord folderMetadataRecord);
    Task ClearUnsentFavorites();
}
