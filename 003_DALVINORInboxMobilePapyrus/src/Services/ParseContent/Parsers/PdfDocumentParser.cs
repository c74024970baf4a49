/*
 * Extracts each page's text from a PDF file using PdfPig, returning one result per page along with
 * its page number.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using UglyToad.PdfPig;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent.Parsers;

public class PdfDocumentParser : IDocumentParser
{
    public List<PageParseResult> ParseDocument(string filePath, Action<OperationProgress>? updateTracker, CancellationToken cancellationToken)
    {
        using var pdfDocument = PdfDocument.Open(filePath);

        var result = new List<PageParseResult>();
        var progressUpdate = 100d / pdfDocument.NumberOfPages;

        foreach (var page in pdfDocument.GetPages())
        {
            // Progress is the share of pages reached: with 4 pages, page 3 reports (int)(25 × 3) =
            // 75.
            updateTracker?.Invoke(new OperationProgress((int)(progressUpdate * page.Number), 1, 2));
            result.Add(new PageParseResult { Page = page.Number, Text = page.Text });
            // Cancellation is checked after each page is added; throwing here discards the pages
            // gathered so far.
            cancellationToken.ThrowIfCancellationRequested();
        }

        updateTracker?.Invoke(new OperationProgress(100, 1, 2));

        return result;
    }
}
