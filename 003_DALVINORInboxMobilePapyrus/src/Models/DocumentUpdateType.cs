/*
 * Kinds of change to a document, with explicit numbers fixing each member's integer value.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;
public enum DocumentUpdateType
{
    Favorites = 0,
    Progress = 1,
    Size = 2,
    New = 3,
    State = 4,
    Selection = 5
}
