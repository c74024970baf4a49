/*
 * Target kind of a favorites record: document (0) or folder (1).
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum FavoritesRecordType
{
    Document = 0,
    Folder = 1
}
