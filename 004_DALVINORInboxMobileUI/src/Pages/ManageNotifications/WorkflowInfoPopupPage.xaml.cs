/*
 * Code-behind for a Mopups popup page that closes itself through the injected popup wrapper when
 * its back control is clicked.
 */
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using Mopups.Pages;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;

public partial class WorkflowInfoPopupPage : PopupPage
{
    private readonly IPopupWrapper _popupWrapper;
        
    public WorkflowInfoPopupPage(IPopupWrapper popupWrapper)
    {
        InitializeComponent();
        _popupWrapper = popupWrapper;
    }

    /// <summary>
    /// Event handlers must return void, so the close is awaited here without handing a task back to
    /// the caller.
    /// </summary>
    private async void GoBackClicked(object sender, EventArgs e)
    {
        await this._popupWrapper.ClosePopupAsync();
    }
}
