/*
 * Declares calls that store base64 or URL content, move files to a user-picked folder and give the
 * app data path.
 */
using System;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    public interface IFileSaverService
    {
		Task StoreFileToFolderSelectedByUserAsync(string fileName, string base64EncodedContent);
        Task<string> StoreFileFromUrlAsync(string url);
        Task<String> MoveFileToFolderSelectedByUserAsync(String filePath);
        string GetAppDataDirectoryPath();
    }
}
