/*
 * Shows a titled popup built from a GenericPopupBindingContext, hiding any button whose label is
 * null, empty or whitespace. Button2 closes the popup with true, while Button1 and the close tap
 * both close it with false. Dispose detaches the binding context.
 */
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public partial class GenericPopup : CustomizedMauiPopup, IDisposable
{
    public GenericPopup(GenericPopupBindingContext bindingContext)
    {
        InitializeComponent();

        BindingContext = bindingContext;

        Button1.IsVisible = !string.IsNullOrWhiteSpace(bindingContext.Button1Text);
        Button2.IsVisible = !string.IsNullOrWhiteSpace(bindingContext.Button2Text);
    }

    private void Button1Clicked(object sender, EventArgs e)
    {
        Close(false);
    }

    private void Button2Clicked(object sender, EventArgs e)
    {
        Close(true);
    }

    private void ClosePopup_Tapped(object sender, TappedEventArgs e)
    {
        Close(false);
    }

    public void Dispose()
    {
        BindingContext = null;
    }
}
