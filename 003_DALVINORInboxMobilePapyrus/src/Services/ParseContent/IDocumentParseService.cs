/*
 * Contract for parsing a file, given its DocumentType, into per-page results with progress
 * reporting and cancellation.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent;

public interface IDocumentParseService
{
    List<PageParseResult> ParseDocument(string filePath, Action<OperationProgress> updateTracker,
        DocumentType documentType, CancellationToken cancellationToken);
}
