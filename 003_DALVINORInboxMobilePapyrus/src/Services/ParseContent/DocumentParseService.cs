/*
 * Dispatches document parsing to a parser chosen by DocumentType from a dictionary filled in the
 * constructor. Only PDF is registered, so asking for any other type throws
 * NotImplementedException. Adding a format means adding a parser in RegisterParsers. Progress and
 * cancellation pass straight through to the chosen parser.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent.Parsers;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent;

public class DocumentParseService : IDocumentParseService
{
    private readonly Dictionary<DocumentType, IDocumentParser> _parsers;

    public DocumentParseService()
    {
        _parsers = new Dictionary<DocumentType, IDocumentParser>();

        RegisterParsers();
    }

    public List<PageParseResult> ParseDocument(string filePath, Action<OperationProgress>? updateTracker, DocumentType documentType, CancellationToken cancellationToken)
    {
        if (_parsers.ContainsKey(documentType))
        {
            return _parsers[documentType].ParseDocument(filePath, updateTracker, cancellationToken);
        }

        throw new NotImplementedException($"Parser for {documentType} is not implemented.");
    }

    private void RegisterParsers()
    {
        _parsers.Add(DocumentType.PDF, new PdfDocumentParser());
    }
}
