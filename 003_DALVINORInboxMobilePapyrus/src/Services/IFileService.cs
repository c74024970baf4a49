/*
 * Contract for document files: find a cached file by name, delete a document, and download one
 * with progress and cancellation into a save result.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public interface IFileService
{
    string GetCachedFilePath(string fileName);
    Task DeleteDocument(DocumentMetadataRecord documentMetadataRecord);
    Task<DocumentSaveResponse> DownloadDocument(DocumentMetadataRecord documentMetadata, Action<OperationProgress> updateTracker, CancellationToken cancellationToken);
}
