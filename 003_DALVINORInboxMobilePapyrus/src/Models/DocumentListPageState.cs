/*
 * Modes of the document list page: default, navigation enabled, or search enabled.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum DocumentListPageState
{
    Default,
    NavigaionEnabled,
    SearchEnabled
}
