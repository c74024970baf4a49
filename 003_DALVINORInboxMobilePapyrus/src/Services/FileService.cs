/*
 * Downloads a document's content from the remote file repository into a newly named file in the
 * local cache, and wraps local path lookup and file deletion. The download goes through a Polly
 * policy built once in the constructor. It treats a null stream as a failure and retries up to two
 * more times, waiting 5 seconds and then 15.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using Polly;
using Polly.Retry;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services
{
    public class FileService : IFileService
    {
        private readonly ILocalFileRepository _localFileRepository;
        private readonly IRemoteFileRepository _remoteFileRepository;
        private readonly AsyncRetryPolicy<MemoryStream> _loadingPolicy;

        private readonly TimeSpan[] _sleepDurations = [TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(15)];

		public FileService(ILocalFileRepository localFileRepository, IRemoteFileRepository remoteFileRepository)
		{
			_localFileRepository = localFileRepository;
			_remoteFileRepository = remoteFileRepository;
			_loadingPolicy = Policy
				.HandleResult<MemoryStream>(x => x == null)
				.WaitAndRetryAsync(_sleepDurations);
		}
        
        public string GetCachedFilePath(string fileName)
        {
	        return _localFileRepository.GetCachedFilePath(fileName);
        }

        public async Task DeleteDocument(DocumentMetadataRecord documentMetadataRecord)
        {
            await _localFileRepository.DeleteFile(documentMetadataRecord.FileLocation);
        }

        public async Task<DocumentSaveResponse?> DownloadDocument(
	        DocumentMetadataRecord documentMetadata,
	        Action<OperationProgress> updateTracker,
	        CancellationToken cancellationToken)
		{
			// The file name comes from GenerateAvailableFileName applied to the document name. The
			// response returns both that name and its full cache path.
			var newFileName = _localFileRepository.GenerateAvailableFileName(documentMetadata.Name);
			var cachedFileName = _localFileRepository.GetCachedFilePath(newFileName);
			
			
			var fileContent = await _loadingPolicy.ExecuteAsync(async () =>
			{
				return await _remoteFileRepository.ReadFileContentAsMemoryStream(
					documentMetadata.DocumentId,
					updateTracker,
					cancellationToken);
			});
			await _localFileRepository.WriteStreamToFile(
				cachedFileName,
				fileContent);
			// The stream is disposed here once its contents are written, because the caller only
			// receives the name and path.
			await fileContent.DisposeAsync();
			return new DocumentSaveResponse
			{
				FileName = newFileName, FilePath = cachedFileName
			};
        }
    }
}
