namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class for the response of document metadata endpoint.
/// </summary>
public class DocumentMetadataResponse
{
    /// <summary>
    /// Document ID on the server.
    /// </summary>
    public Guid DocumentId { get; set; }
    
    /// <summary>
    /// Document name without extension.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    
    /// <summary>
    /// Document title.
    /// </summary>
    public string Title { get; set; } = string.Empty;
    
    /// <summary>
    /// File path relative to the user storage's root folder,
    /// all files and folders are stored under the app user data folder,
    /// so it will be combined with it when used.
    /// </summary>
    public string Path { get; set; } = string.Empty;

    /// <summary>
    /// File size in bytes.
    /// </summary>
    public double Size { get; set; }
    
    /// <summary>
    /// Document type.
    /// </summary>
    public DocumentType Type { get; set; }
    
    /// <summary>
    /// Last time the file was modified on the storage.
    /// </summary>
    public DateTime LastModified { get; set; }

    /// <summary>
    /// If the file access is currently restricted to the current user.
    /// </summary>
    public bool IsRestricted { get; set; }
}
