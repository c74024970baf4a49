namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class of the response of document save endpoints.
/// </summary>
public class DocumentSaveResponse
{
    /// <summary>
    /// The path on the server in which the file was placed.
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    /// The name of the file.
    /// </summary>
    public string FileName { get; set; }
}
