using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class for folder metadata stored in local database.
/// </summary>
public class FolderMetadataRecord
{
    /// <summary>
    /// Folder path on local storage relative to the root folder.
    /// </summary>
    [SQLite.PrimaryKeyAttribute]
    public string FolderPath { get; set; }
    
    /// <summary>
    /// If any of the items in the folder, or nested folders, are new.
    /// </summary>
    public bool IsNew { get; set; }
    
    /// <summary>
    /// If the folder has been marked with favorite flag.
    /// </summary>
    public bool IsFavorite { get; set; }
}
