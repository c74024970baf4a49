/*
 * Keeps downloaded document files under a "Papyrus" folder in the app data directory. The database
 * file sits in that root and documents go in a "Documents" subfolder. Callers pick a free name
 * with GenerateAvailableFileName, map names to full paths with GetCachedFilePath, and write
 * content with WriteStreamToFile. Both writing paths create the folders first, so the folders
 * reappear after DeleteAllDocuments removes the whole documents folder.
 */
using System.Net;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public class LocalFileRepository : ILocalFileRepository
{
    private static string _rootFolder = Path.Combine(FileSystem.AppDataDirectory, "Papyrus");
    private static string _documentsFolder = Path.Combine(_rootFolder, "Documents");

    public static void PreparePath(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    public static string GetDatabaseLocation()
    {
        PreparePath(_rootFolder);
        return Path.Combine(_rootFolder, "Papyrus.db");
    }

    public void DeleteAllDocuments()
    {
        if (Directory.Exists(_documentsFolder))
        {
            Directory.Delete(_documentsFolder, true);
        }
    }

    public Task DeleteFile(string fileLocation)
    {
        if (File.Exists(fileLocation))
        {
            File.Delete(fileLocation);
        }

        return Task.CompletedTask;
    }

    public string GetCachedFilePath(string fileName)
    {
        return Path.Combine(_documentsFolder, fileName);
    }

    public string GenerateAvailableFileName(string fileName)
    {
        PreparePath(_rootFolder);
        PreparePath(_documentsFolder);

        // URL-encoding makes the name path-safe. For example, "my file.pdf" becomes "my+file.pdf"
        // (11 characters) and is kept, while any encoded name over 16 characters is replaced by a
        // 36-character GUID string with no extension.
        fileName = WebUtility.UrlEncode(fileName);
        if (fileName.Length > 16)
        {
            fileName = Guid.NewGuid().ToString();
        }

        var localPath = Path.Combine(_documentsFolder, fileName);

        var iteration = 1;

        // Each clash appends the counter to the current name, so suffixes build up: if "a.pdf" is
        // taken it becomes "a_1.pdf", and if that is taken too it becomes "a_1_2.pdf".
        while (File.Exists(localPath))
        {
            if (Path.HasExtension(fileName))
            {
                fileName = $"{Path.GetFileNameWithoutExtension(fileName)}_{iteration}{Path.GetExtension(fileName)}";
                localPath = Path.Combine(_documentsFolder, fileName);
            }
            else
            {
                fileName = $"{fileName}_{iteration}";
                localPath = Path.Combine(_documentsFolder, fileName);
            }

            iteration++;
        }

        return fileName;
    }

    public async Task WriteStreamToFile(string fileLocation, MemoryStream fileContent)
    {
        PreparePath(_rootFolder);
        PreparePath(_documentsFolder);

        // CopyToAsync copies from the current position, and a stream just filled by a download
        // sits at its end; without rewinding, nothing would be written.
        fileContent.Position = 0;

        await using var file = File.OpenWrite(fileLocation);

        await fileContent.CopyToAsync(file);
    }
}
