/*
 * Pairs a downloaded file's name with its full content as bytes.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class DownloadedFile
    {
        public string Name { get; set; }
        public byte[] FileBytes { get; set; }
    }
}
