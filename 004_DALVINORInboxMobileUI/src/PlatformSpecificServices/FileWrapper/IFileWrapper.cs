/*
 * Wraps basic file operations: an existence check, opening a stream by FileMode, deleting,
 * asynchronous byte writing and copying.
 */
namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;

public interface IFileWrapper
{
    bool IsExists(string fileName);

    Stream Open(string filePath, FileMode mode);

    void Delete(string filePath);

    public Task WriteAllBytesAsync(string path, byte[] bytes);

    void Copy(string sourceFileName, string destFileName);
}
