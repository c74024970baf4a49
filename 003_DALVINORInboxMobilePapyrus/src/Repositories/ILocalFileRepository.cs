/*
 * Contract for on-device document files: cached path lookup, available-name generation, writing a
 * memory stream to a location, and deleting one file or all documents.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public interface ILocalFileRepository
{
    string GetCachedFilePath(string fileName);
    Task DeleteFile(string fileLocation);
    void DeleteAllDocuments();
    string GenerateAvailableFileName(string fileName);
    Task WriteStreamToFile(string fileLocation, MemoryStream fileContent);
}
