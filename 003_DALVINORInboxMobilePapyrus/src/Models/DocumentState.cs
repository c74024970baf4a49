/*
 * Document status: ready, needing an update, or currently updating.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

public enum DocumentState
{
    Ready,
    RequiresUpdate,
    Updating
}
