/*
 * Supported document formats; [StoreAsText] makes SQLite store each value as its name, such as
 * PDF.
 */
using SQLite;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

[StoreAsText]
public enum DocumentType
{
    PDF
}
