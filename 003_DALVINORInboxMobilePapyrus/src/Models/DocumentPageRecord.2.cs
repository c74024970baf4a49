using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Full text search index for a document.
/// </summary>
public class DocumentPageRecord
{
    /// <summary>
    /// Auto-incrementing primary key.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    /// <summary>
    /// The Guid of the document.
    /// </summary>
    public string DocumentId { get; set; }

    /// <summary>
    /// The document page number.
    /// </summary>
    public int PageNumber { get; set; }

    /// <summary>
    /// The actual text/content of the page.
    /// </summary>
    [Collation("NOCASE")]
    public string Text { get; set; }
}
