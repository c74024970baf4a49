/*
 * Shows a popup bound to a view model, which closes it through CloseAction, and sizes it against
 * the main page. Width is 90% of a page narrower than 600 units, else 500; on iOS the height is
 * fixed up front, elsewhere it starts unset and follows the loading indicator, then the content.
 */
using CommunityToolkit.Maui.Views;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep;

public partial class MyDomicileRepPopup : Popup
{
    public MyDomicileRepPopup(MyDomicileRepViewModel viewModel)
	{
		InitializeComponent();
		viewModel.CloseAction = () => Close();
		BindingContext = viewModel;

        // A 400-wide page gives 360, an 800-wide one 500; a 700-tall page gives 525, a 900-tall
        // one 600.
        double desiredWidth = Application.Current.MainPage.Width < 600 ? Application.Current.MainPage.Width * 0.9 : 500;
        double desiredHeight = Application.Current.MainPage.Height < 768 ? Application.Current.MainPage.Height * 0.75 : 600;

        if (DeviceInfo.Platform == DevicePlatform.iOS)
            Size = new Microsoft.Maui.Graphics.Size(desiredWidth, desiredHeight);
        else
        {
            // The -1 height makes the indicator handler's positive-height check fail until a real
            // height is set.
            Size = new Microsoft.Maui.Graphics.Size(desiredWidth, -1);
            DomicileRepContent.SizeChanged += DomicileRepContent_SizedChanged;
            ActivityIndicator.SizeChanged += ActivityIndicator_SizedChanged;
        }
	}

    private void ActivityIndicator_SizedChanged(object sender, EventArgs e)
    {
        // Once any positive height is set, later indicator size changes leave the size alone.
        if (Size.Height > 0) return;

        double desiredWidth = Application.Current.MainPage.Width < 600 ? Application.Current.MainPage.Width * 0.9 : 500;
        var desiredHeight = ActivityIndicator.Height;

        Size = new Microsoft.Maui.Graphics.Size(desiredWidth, desiredHeight);
    }

    private void DomicileRepContent_SizedChanged(object sender, EventArgs e)
    {
        // While the indicator shows, content size changes are ignored, so the loading height
        // holds.
        if (ActivityIndicator.IsVisible) return;

        double desiredWidth = Application.Current.MainPage.Width < 600 ? Application.Current.MainPage.Width * 0.9 : 500;
        var desiredHeight = DomicileRepContent.Height + DomicileRepContent.Padding.Bottom + DomicileRepContent.Padding.Top;

        Size = new Microsoft.Maui.Graphics.Size(desiredWidth, desiredHeight);
    }
}
