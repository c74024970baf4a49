/*
 * Opens the platform share sheet for a fixed logs.txt file in the user's documents folder, which
 * lets the log be sent out of the app.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace DALVINOR.Inbox.Mobile.UI.Helpers
{
    public static class FileLoggerHelper
    {
        /// <summary>
        /// The path is computed once, when the type is initialised, and reused for every share
        /// request.
        /// </summary>
        private static readonly string _logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "logs.txt");

        public static async Task ShareLogFile()
        {
            var share = Share.Default;
            await share.RequestAsync(new ShareFileRequest
            {
                Title = "Share Log File",
                File = new ShareFile(_logFilePath)
            });
        }
    }
}
