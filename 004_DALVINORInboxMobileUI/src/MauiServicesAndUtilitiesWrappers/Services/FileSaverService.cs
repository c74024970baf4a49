/*
 * Saves files to a location the user picks through the toolkit's file saver, or into the app's
 * private data directory. The two picker entry points take either base64 text or an existing file
 * path. Both turn their input into a stream and pass it to OpenFolderPickerAndStoreFile, which
 * returns null on a permission denial or a cancellation. Other failures rise to the callers, which
 * log them and show a snackbar. StoreFileFromUrlAsync remembers each downloaded file's path in
 * preferences under its URL, so later calls reuse the file while it still exists.
 */
using DALVINOR.Inbox.Mobile.Core.Exceptions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.FileWrapper;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;
using CommunityToolkit.Maui.Storage;
using Microsoft.Maui.Storage;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class FileSaverService : IFileSaverService
{
    private readonly INativeSnackbarService _nativeSnackbarService;
    private readonly ILogger _logger;
    private readonly IFileDownloaderService _fileDownloaderService;
    private readonly IFileSaver _fileSaver;
    private readonly IFileWrapper _fileWrapper;
    private readonly IPreferencesService _preferencesService;

    public FileSaverService(INativeSnackbarService nativeSnackbarService,
        ILogger logger,
        IFileDownloaderService fileDownloaderService,
        IFileSaver fileSaver,
        IFileWrapper fileWrapper,
        IPreferencesService preferencesService)
    {
        _nativeSnackbarService = nativeSnackbarService;
        _logger = logger;
        _fileDownloaderService = fileDownloaderService;
        _fileSaver = fileSaver;
        _fileWrapper = fileWrapper;
        _preferencesService = preferencesService;
    }

    public async Task StoreFileToFolderSelectedByUserAsync(string fileName,
        string base64EncodedContent)
    {
        try
        {
            // Invalid base64 throws a FormatException here, before the picker opens, and the catch
            // below turns it into the generic snackbar.
            using var stream = new MemoryStream(Convert.FromBase64String(base64EncodedContent));

            // A null result from a cancelled or unpermitted save is dropped, since this method
            // returns nothing.
            await OpenFolderPickerAndStoreFile(fileName, stream);
            stream.Close();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error storing file to folder.", nameof(StoreFileToFolderSelectedByUserAsync));
            await _nativeSnackbarService.ShowSnackbarAsync("Something went wrong during file saving");
        }
    }

    public async Task<string?> MoveFileToFolderSelectedByUserAsync(string filePath)
    {
        try
        {
            // A missing source file returns null without opening the picker or showing any
            // message.
            if (!_fileWrapper.IsExists(filePath)) return null;

            var fileName = Path.GetFileName(filePath);
            using var stream = _fileWrapper.Open(filePath, FileMode.Open);

            var result = await OpenFolderPickerAndStoreFile(fileName, stream);
            stream.Close();
            // The stream is closed first so the source handle is released. The source is deleted
            // only when the save returned a path, so a cancelled or denied save leaves the file in
            // place.
            if (result != null) _fileWrapper.Delete(filePath);

            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error moving file to folder.", nameof(MoveFileToFolderSelectedByUserAsync));
            await _nativeSnackbarService.ShowSnackbarAsync("Something went wrong during file saving");
            return null;
        }
    }

    private async Task<string?> OpenFolderPickerAndStoreFile(string fileName,
        Stream stream)
    {
        try
        {
            PermissionsHelper.RequestWriteExternalStoragePermission();
            var result = await _fileSaver.SaveAsync(fileName, stream, CancellationToken.None);
            // EnsureSuccess throws when the save did not succeed, so a failed save reaches the
            // catch clauses below instead of returning a path.
            result.EnsureSuccess();

            return result.FilePath;
        }
        catch (PermissionException ex)
        {
            _logger.LogWarning(ex, "File could not be stored due to lack of permissions", nameof(OpenFolderPickerAndStoreFile));
            await _nativeSnackbarService.ShowSnackbarAsync("File could not be stored due to lack of permissions");

            return null;
        }
        catch (Exception ex) when (ex is TaskCanceledException || ex.Message == "Operation cancelled.")
        {
            // Cancellation is matched by exception type or by an exact message text, and it is
            // logged as a warning with no snackbar. Every other exception propagates to the
            // calling method.
            _logger.LogWarning(ex, "Error saving file.", nameof(OpenFolderPickerAndStoreFile));

            return null;
        }
    }

    public async Task<string?> StoreFileFromUrlAsync(string url)
    {
        try
        {
            // The URL itself is the preference key, and the stored value is the local path written
            // after an earlier download.
            var existingPath = _preferencesService.GetFromDefault<string>(url, "");
            // A remembered path is reused only while its file exists; otherwise the file is
            // downloaded again and the key is overwritten below.
            if (!string.IsNullOrWhiteSpace(existingPath) && _fileWrapper.IsExists(existingPath)) return await Task.FromResult(existingPath);
            var downloadedFile = await _fileDownloaderService.SendHttpRequestToDownloadFileAsync(url);
            var pathToStoreFile = Path.Combine(GetAppDataDirectoryPath(), downloadedFile.Name);
            // An existing file with the same name is kept, not overwritten, so two URLs whose
            // downloads share a name resolve to the same local file.
            if (!_fileWrapper.IsExists(pathToStoreFile))
                await _fileWrapper.WriteAllBytesAsync(pathToStoreFile, downloadedFile.FileBytes);
            _preferencesService.SetToDefault(url, pathToStoreFile);
            return pathToStoreFile;
        }
        catch (UnsuccessfulStatusCodeException ex)
        {
            // Only status codes of 400 or above show a snackbar: a 404 shows one, while a 304
            // returns null silently.
            if (Convert.ToInt32(ex.StatusCode) >= 400)
                await _nativeSnackbarService.ShowSnackbarAsync("Something went wrong during file downloading");
            return null;
        }
        catch (InvalidMediaTypeException)
        {
            // A response with an unaccepted media type is dropped quietly with a null result.
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error storing file from URL: {url}", nameof(StoreFileFromUrlAsync));
            await _nativeSnackbarService.ShowSnackbarAsync("Something went wrong during file downloading");
            return null;
        }
    }

    public string GetAppDataDirectoryPath()
    {
        return FileSystem.AppDataDirectory;
    }
}
