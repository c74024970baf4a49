using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class of unsent favorite file or folder 'updates'.
/// </summary>
public class UnsentFavoritesRecord
{
    /// <summary>
    /// Internal GUID that identifies a document/folder in Papyrus.
    /// </summary>
    [PrimaryKey]
    public string Value { get; set; }

    /// <summary>
    /// Whether this is a document or folder.
    /// </summary>
    public FavoritesRecordType RecordType { get; set; }
    
    /// <summary>
    /// Whether the favorite of this item has been flagged or unflagged.
    /// </summary>
    public FavoritesRecordAction FavoritesRecordAction { get; set; }
}
