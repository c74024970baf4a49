/*
 * Contract for one parser: turns a file path into page results, reporting progress and taking a
 * cancellation token.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent.Parsers;

public interface IDocumentParser
{
    List<PageParseResult> ParseDocument(string filePath, Action<OperationProgress> updateTracker,
        CancellationToken cancellationToken);
}
