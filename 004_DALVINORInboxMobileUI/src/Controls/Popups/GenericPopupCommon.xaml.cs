/*
 * Works like GenericPopup but derives directly from the toolkit Popup and binds a
 * GenericPopupBindingContextCommon. Any button whose label is blank is hidden. Button2 returns
 * true as the popup result, while Button1 and the close tap return false.
 */
using CommunityToolkit.Maui.Views;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public partial class GenericPopupCommon : Popup, IDisposable
{
    public GenericPopupCommon(GenericPopupBindingContextCommon bindingContext)
    {
        InitializeComponent();

        BindingContext = bindingContext;

        Button1.IsVisible = !string.IsNullOrWhiteSpace(bindingContext.Button1Text);
        Button2.IsVisible = !string.IsNullOrWhiteSpace(bindingContext.Button2Text);
    }

    public void Dispose()
    {
        BindingContext = null;
    }

    private void ClosePopup_Tapped(object sender, TappedEventArgs e)
    {
        Close(false);
    }

    private void Button1Clicked(object sender, EventArgs e)
    {
        Close(false);
    }

    private void Button2Clicked(object sender, EventArgs e)
    {
        Close(true);
    }
}
