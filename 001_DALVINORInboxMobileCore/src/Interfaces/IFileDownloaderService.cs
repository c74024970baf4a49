/*
 * Declares one async call that downloads a file from a URL into a DownloadedFile.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IFileDownloaderService
    {
        Task<DownloadedFile> SendHttpRequestToDownloadFileAsync(string url);
    }
}
