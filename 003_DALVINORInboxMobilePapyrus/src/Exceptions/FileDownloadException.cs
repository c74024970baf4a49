namespace DALVINOR.Inbox.Mobile.Papyrus.Exceptions;

/// <summary>
/// Represents an error that occurs when downloading a document.
/// </summary>
public class FileDownloadException : HttpRequestException
{
    /// <summary>
    /// Deriving from HttpRequestException lets existing HTTP error handlers also catch download
    /// failures.
    /// </summary>
    public FileDownloadException(string message) : base(message)
    {
    }
}
