/*
 * Opens a Mopups popup page and closes a popup, both asynchronously.
 */
using Mopups.Pages;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;

public interface IPopupWrapper
{
    public Task OpenPopupAsync(PopupPage popup);
    public Task ClosePopupAsync();
}
