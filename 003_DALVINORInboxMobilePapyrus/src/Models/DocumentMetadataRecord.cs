using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class for the document metadata stored in local database.
/// </summary>
public class DocumentMetadataRecord
{
    /// <summary>
    /// Document ID sent by the backend.
    /// </summary>
    [SQLite.PrimaryKey]
    public string Id { get; set; }
    
    /// <summary>
    /// Document name without extension.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    
    /// <summary>
    /// Document Id on the server.
    /// </summary>
    [Ignore]
    public Guid DocumentId
    {
        // Id is stored as text for SQLite, so reading throws if Id is null or not a valid GUID
        // string; the parsed value is never cached.
        get => Guid.Parse(this.Id);
        // Writing this replaces the primary key, so assign it before the record is inserted rather
        // than after.
        set => this.Id = value.ToString();
    }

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
    public int Size { get; set; }

    /// <summary>
    /// Document type.
    /// </summary>
    public DocumentType Type { get; set; }
    
    /// <summary>
    /// Last time the file was modified on the storage.
    /// </summary>
    public DateTime LastModified { get; set; }

    /// <summary>
    /// Last time the file was synchronized on this device. 
    /// </summary>
    public DateTime LastSyncronized { get; set; }
    
    /// <summary>
    /// Last time the file was downloaded to be available offline.
    /// </summary>
    public DateTime? LastDownloadedTime { get; set; }

    /// <summary>
    /// Last time the file was opened on the device.
    /// </summary>
    public DateTime? LastOpened { get; set; }
    
    /// <summary>
    /// If the file access is currently restricted to the current user.
    /// </summary>
    public bool IsRestricted { get; set; }
    
    /// <summary>
    /// If the file contains unseen updated added since last open.
    /// </summary>
    public bool IsNew { get; set; }
    
    /// <summary>
    /// If the file has been marked with favorite flag.
    /// </summary>
    public bool IsFavorite { get; set; }
    
    /// <summary>
    /// The location of the offline version of the document in the file system.
    /// </summary>
    public string? FileLocation { get; set; }

    /// <summary>
    /// The number of pages in the document.
    /// </summary>
    public int PageCount { get; set; }
}
