/*
 * Downloads one document's content from the server. The get-document URL is built for the
 * configured environment, and the request is sent as a task on a queue service. The response body
 * is streamed into memory while progress is reported. The JSON body is then parsed, and its base64
 * document field is decoded into a new stream. The public method hands the request to the private
 * send, which enqueues a task and awaits a completion source that the queued task completes with
 * the response or the exception.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Constants;
using DALVINOR.Inbox.Mobile.Papyrus.Exceptions;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories
{
    public class RemoteFileRepository : RemoteRepositoryBase, IRemoteFileRepository
    {
        private readonly QueueService _queueService;
        public RemoteFileRepository(
           QueueService queueService,
            IAuthorizationService authorizationService,
            IInternetStateProvider internetStateProvider,
            IConfigurationManager configurationManager,
            IPapyrusHttpClientProvider papyrusHttpClientProvider,
            ILogger logger)
            : base(authorizationService, internetStateProvider, configurationManager, papyrusHttpClientProvider, logger)
        {
            _queueService = queueService;
        }

        /// <summary>
        /// Progress is reported as task 0 of 2, so the download alone moves the overall value from
        /// 0 to 50. The returned stream is a fresh one at position 0, and the caller owns it.
        /// </summary>
        public async Task<MemoryStream> ReadFileContentAsMemoryStream(Guid documentId, System.Action<DALVINOR.Inbox.Mobile.Papyrus.Models.OperationProgress>? updateTracker, CancellationToken cancellationToken)
        {

            // An environment outside the four listed yields null, and new Uri below then throws
            // ArgumentNullException before anything is sent.
            var url = this._configurationManager!.ServerContext!.Current.DiscoveryEnvironment switch
            {
                EnvironmentType.Integ => $"{Urls.OnInteg("/api/v1/Documents/get-document")}?documentId={documentId}",
                EnvironmentType.QA => $"{Urls.OnQA("/api/v1/Documents/get-document")}?documentId={documentId}",
                EnvironmentType.UAT => $"{Urls.OnUat("/api/v1/Documents/get-document")}?documentId={documentId}",
                EnvironmentType.Production => $"{Urls.OnProd("/api/v1/Documents/get-document")}?documentId={documentId}",
                _ => default(string),
            };


            var message = await this.CreateHttpRequestMessageAsync(cancellationToken);
            message.Method = HttpMethod.Get;
            message.RequestUri = new Uri(url!);

            // ResponseHeadersRead returns once the headers arrive, so the body can be read chunk
            // by chunk with progress along the way; using disposes the response when the method
            // ends.
            using var response = await SendQuedMessage(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            // Without a Content-Length header, size stays 0 and every chunk reports 0 until the
            // final 100.
            var size = response.Content.Headers.ContentLength ?? 0;

            var ms = new MemoryStream();

            var source = await response.Content.ReadAsStreamAsync(cancellationToken);
            var buffer = new byte[81920];
            var totalBytesRead = 0L;
            int bytesRead;

            while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
            {
                await ms.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                totalBytesRead += bytesRead;
                // Gives the percentage of bytes read: 40,000 of 160,000 bytes gives
                // round(100/160000*40000) = 25.
                var progress = size > 0 ? (int)Math.Round(((double)100 / size) * totalBytesRead) : 0;
                updateTracker?.Invoke(new Models.OperationProgress(progress, 0, 2));
            }

            // Sent after the loop, so a download with no known length still ends at 100 percent.
            updateTracker?.Invoke(new OperationProgress(100, 0, 2));
            // Rewinds the stream so the reader starts at the first byte written.
            ms.Position = 0;

            string data;
            // The body is read as text, UTF-8 unless a byte-order mark says otherwise. Disposing
            // the reader also disposes ms, so the DisposeAsync below finds it already closed.
            using (var reader = new StreamReader(ms))
            {
                data = await reader.ReadToEndAsync(cancellationToken);
            }
            await ms.DisposeAsync();

            // An empty or whitespace-only body throws before any parsing is tried.
            if (String.IsNullOrWhiteSpace(data))
            {
                throw new FileDownloadException($"Issue with loading document {documentId} : content is empty");
            }

            var remoteDocument = JsonConvert.DeserializeObject<DocumentContentResponse>(data);

            // DeserializeObject returns null for a body such as the JSON literal null.
            if (remoteDocument == null)
            {
                throw new FileDownloadException($"Issue with loading document {documentId} : cannot decode content");
            }

            if (remoteDocument.DocumentStream == null)
            {
                throw new FileDownloadException($"Issue with loading document {documentId} : document stream empty");
            }

            // FromBase64String throws FormatException on text that is not valid base64; the
            // decoded bytes back the returned stream.
            var documentBuffer = Convert.FromBase64String(remoteDocument.DocumentStream);
            return new MemoryStream(documentBuffer);
        }
        /// <summary>
        /// Bridges the queue to an awaitable call: the queued lambda completes response, and this
        /// method awaits it. The caller gets the HTTP response or its exception as if it had sent
        /// the request directly.
        /// </summary>
        private async Task<HttpResponseMessage> SendQuedMessage(HttpRequestMessage httpRequestMessage, HttpCompletionOption httpCompletionOption, CancellationToken cancellationToken)
        {
            // The caller resumes on the thread pool, not inline on the queue's single worker: run
            // there, the caller's work (and the queue loop it returns to) would keep that worker
            // from serving any later send.
            var response = new TaskCompletionSource<HttpResponseMessage>(TaskCreationOptions.RunContinuationsAsynchronously);

            _queueService.EnqueueSingularTask(
                async () =>
                {
                    await SendQuedMessage(httpRequestMessage, httpCompletionOption, cancellationToken, response);
                });

            return await response.Task;
        }

        /// <summary>
        /// Catches every exception, cancellation included, and moves it onto the completion source.
        /// It is rethrown at the await in the other overload instead of escaping into the queue.
        /// </summary>
        private async Task SendQuedMessage(HttpRequestMessage httpRequestMessage, HttpCompletionOption httpCompletionOption, CancellationToken cancellationToken, TaskCompletionSource<HttpResponseMessage> response)
        {
            try
            {
                var value = await this.GetHttpClient().SendAsync(httpRequestMessage, httpCompletionOption, cancellationToken);
                // The Try variants do not throw if the source has already been completed.
                response.TrySetResult(value);
            }
            catch (Exception exception)
            {
                response.TrySetException(exception);
            }
        }
    }
}
