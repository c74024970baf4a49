// Stand-in for Mopups (not served): the page that popups are made of, written from the project's
// popup pages.
using Mopups.Services;

namespace Mopups.Pages;

/// <summary>
/// A page shown over the app's pages through MopupService.
/// </summary>
public class PopupPage : ContentPage
{
    /// <summary>
    /// Raised when the shaded area around the popup's content is tapped.
    /// </summary>
    public event EventHandler BackgroundClicked;

    /// <summary>
    /// A tap on the background: tells the handlers, then closes this popup if they have not
    /// already closed it.
    /// </summary>
    public void TapBackground()
    {
        BackgroundClicked?.Invoke(this, EventArgs.Empty);
        MopupService.Remove(this);
    }
}
