// Stand-in for CommunityToolkit.Maui (not served): the file saver. On a phone the user picks a
// folder; on this host the picked folder is Folder, and the file is written there.
using System.Runtime.ExceptionServices;

namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken);
}

public class FileSaver : IFileSaver
{
    public static IFileSaver Default { get; } = new FileSaver();

    /// <summary>
    /// The folder the user picks to save into.
    /// </summary>
    public string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "Downloads");

    /// <summary>
    /// Writes the stream, from its current position, to the file in the picked folder. A failure
    /// comes back in the result, not as an exception.
    /// </summary>
    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken)
    {
        try
        {
            Directory.CreateDirectory(Folder);
            var filePath = Path.Combine(Folder, fileName);
            await using var file = File.Create(filePath);
            await stream.CopyToAsync(file, cancellationToken);
            return new FileSaverResult(filePath, null);
        }
        catch (Exception ex)
        {
            return new FileSaverResult(null, ex);
        }
    }
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;

    /// <summary>
    /// Throws the saver's failure, if there was one.
    /// </summary>
    public void EnsureSuccess()
    {
        if (Exception is not null)
        {
            ExceptionDispatchInfo.Throw(Exception);
        }
    }
}
