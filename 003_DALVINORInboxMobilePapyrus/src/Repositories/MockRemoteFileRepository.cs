/*
 * Stands in for the remote file source by downloading one fixed sample PDF, whatever documentId is
 * given. The file goes into a MemoryStream in 81,920-byte chunks, with a percentage progress
 * report after each chunk and a final report of 100.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public class MockRemoteFileRepository : IRemoteFileRepository
{
    private readonly HttpClient httpClient = new();

    public async Task<MemoryStream> ReadFileContentAsMemoryStream(Guid documentId, Action<OperationProgress>? updateTracker, CancellationToken cancellationToken)
    {
        using HttpResponseMessage response = await httpClient.GetAsync("https://sample-files.example/book3.pdf", HttpCompletionOption.ResponseHeadersRead, cancellationToken);

        var size = response.Content.Headers.ContentLength ?? 0;
        var memoryStream = new MemoryStream();
        using System.IO.Stream source = await response.Content.ReadAsStreamAsync(cancellationToken);
        var buffer = new byte[81920];

        var totalBytesRead = 0L;
        int bytesRead;
        while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
        {
            await memoryStream.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);

            totalBytesRead += bytesRead;

            // The percentage comes from Content-Length: with 1,000,000 bytes, after the first
            // 81,920-byte chunk, round(0.0001 × 81,920) = 8.
            int progressPercentage = (int)Math.Round((100.0 / size) * totalBytesRead);
            updateTracker?.Invoke(new OperationProgress(progressPercentage, 0, 3));
        }

        updateTracker?.Invoke(new OperationProgress(100, 0, 3));

        // The stream is returned positioned at its end, so readers must rewind it, as
        // WriteStreamToFile does.
        return memoryStream;
    }
}
