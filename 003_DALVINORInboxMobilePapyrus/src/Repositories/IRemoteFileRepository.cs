/*
 * Contract for downloading a document's content by id into a memory stream, reporting progress
 * through a callback.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public interface IRemoteFileRepository
{
    public Task<MemoryStream> ReadFileContentAsMemoryStream(Guid documentId, Action<OperationProgress> updateTracker, CancellationToken cancellationToken);
}
