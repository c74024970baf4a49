/*
 * Search outcome, where Undefined (0) is the enum's default value before any search.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum SearchStateType
{
    Undefined = 0,
    Found = 1,
    NotFound = 2
}
