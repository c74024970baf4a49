// Stand-in for Mopups (not served): what the popup service offers, written from the project's
// calls of MopupService.Instance.
using Mopups.Pages;

namespace Mopups.Interfaces;

public interface IPopupNavigation
{
    /// <summary>
    /// The popups open, the topmost last.
    /// </summary>
    IReadOnlyList<PopupPage> PopupStack { get; }

    Task PushAsync(PopupPage page, bool animate = true);

    Task PopAsync(bool animate = true);
}
