/*
 * Forwards each IFileWrapper call unchanged to the matching System.IO.File method, so existence
 * checks, opening, deleting, byte writes and copies go through an injectable interface; exceptions
 * thrown by File reach the caller.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;

public class FileWrapper : IFileWrapper
{
    public bool IsExists(string fileName)
    {
        return File.Exists(fileName);
    }

    public Stream Open(string filePath, FileMode mode)
    {
        return File.Open(filePath, mode);
    }

    public void Delete(string filePath)
    {
        File.Delete(filePath);
    }

    public async Task WriteAllBytesAsync(string path, byte[] bytes)
    {
        await File.WriteAllBytesAsync(path, bytes);
    }

    public void Copy(string sourceFileName, string destFileName)
    {
        File.Copy(sourceFileName, destFileName);
    }
}
