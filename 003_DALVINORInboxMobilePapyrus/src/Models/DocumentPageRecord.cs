/*
 * SQLite-mapped row storing the optional text of one numbered page of a document.
 */
using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public record DocumentPageRecord
{
    [PrimaryKey]
    public string DocumentId { get; set; }

    [PrimaryKey]
    public int PageNumber { get; set; } = 0;

    public string? Text { get; set; }
}
