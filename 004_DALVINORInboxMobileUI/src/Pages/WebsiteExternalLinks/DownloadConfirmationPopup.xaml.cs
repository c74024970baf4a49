/*
 * Shows a popup asking to confirm a download, with the shared layout view model as its binding
 * context. Download closes it with true and Cancel with false, and the caller reads that as the
 * popup result. When the popup gets a parent, it hooks the window's SizeChanged event. From then
 * on it sets the main stack's width to the window width minus 100 in landscape or 30 in portrait.
 */
using CommunityToolkit.Maui.Views;
using System.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public partial class DownloadConfirmationPopup : Popup
{
    private const int LANDSCAPE_SIDE_MARGIN = 100;
    private const int PORTRAIT_SIDE_MARGIN = 30;

    public DownloadConfirmationPopup(ViewModels.MainLayoutViewModel mainLayoutViewModel)
    {
        BindingContext = mainLayoutViewModel;
        InitializeComponent();
    }

    private void Window_SizeChanged(object? sender, EventArgs e)
    {
        try
        {
            // Orientation is read from the device display, not the window. For example, a 900-wide
            // landscape window gives a width of 800.
            var isLandscape = DeviceDisplay.Current?.MainDisplayInfo.Orientation == DisplayOrientation.Landscape;

            if (isLandscape)
            {
                vsMain.WidthRequest = Window!.Width - LANDSCAPE_SIDE_MARGIN;
            }
            else
            {
                vsMain.WidthRequest = Window!.Width - PORTRAIT_SIDE_MARGIN;
            }
        }
        catch (Exception)
        {
        }
    }

    private void CancelButtonClicked(object? sender, EventArgs e)
    {
        Close(false);
    }

    private void DownloadButtonClicked(object? sender, EventArgs e)
    {
        Close(true);
    }

    private void Popup_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Parent))
        {
            if (Window is not null)
            {
                // Removing the handler before adding it leaves exactly one subscription, however
                // many times Parent changes.
                Window.SizeChanged -= Window_SizeChanged;
                Window.SizeChanged += Window_SizeChanged;

                // The first width always uses the portrait margin, until a size change applies the
                // orientation check.
                vsMain.WidthRequest = Window!.Width - PORTRAIT_SIDE_MARGIN;
            }
        }
    }
}
