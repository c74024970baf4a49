/*
 * Text and the main layout view model bound by GenericPopup; a blank button label hides that
 * button.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public class GenericPopupBindingContext
{
    public string TitleText { get; set; }
    public string BodyText { get; set; }
    public string Button1Text { get; set; }
    public string Button2Text { get; set; }

    public MainLayoutViewModel MainLayoutViewModel { get; set; }
}
