/*
 * Shows a popup legend that explains the app's status indicators, using a theme chosen from the
 * user's dark-mode setting. The constructor builds the XAML tree and stores the popup wrapper. It
 * then reads UserApplicationConfiguration.IsDark once and copies colors from the app-wide resource
 * dictionary onto the page, frame and labels, and picks a close icon. Taps on the close icon or on
 * the overlay both dismiss the popup through the wrapper, while taps on the popup body are handled
 * without any action.
 */
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Mopups.Pages;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups.AppStatusIndicator;

public partial class StatusIndicatorsLegendPopup : PopupPage
{
    /// <summary>
    /// Held so every dismiss path goes through the same wrapper call instead of each handler
    /// closing the popup its own way.
    /// </summary>
    private readonly IPopupWrapper _popupWrapper;
    /// <summary>
    /// The theme is applied only here, so if IsDark changes while the popup is open, its colors
    /// stay as they were. Each lookup reads Application.Current.Resources by key, and the "as
    /// Color" cast gives null if the stored value is not a Color.
    /// </summary>
    public StatusIndicatorsLegendPopup(MainLayoutViewModel MainLayoutVM, IPopupWrapper popupWrapper)
    {
        // Must run before the assignments below, because it creates the named elements (Popup,
        // PopupFrame, the labels, ImgClose) that they set.
        InitializeComponent();
        _popupWrapper = popupWrapper;

        //Background & frame 
        Popup.BackgroundColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["BackgroundSecondaryDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["Primary"] as Color;

        // Uses the same color as the page background so the frame matches it in both themes.
        PopupFrame.BackgroundColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["BackgroundSecondaryDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["Primary"] as Color;

        //Texts 
        lblPopupTitle.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["Primary"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextPrimary"] as Color;
        lblPopupTitle.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["Primary"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextPrimary"] as Color;
        // Body labels use TextMenuItemDark in dark mode and TextSecondary otherwise, while the
        // title above uses Primary or TextPrimary.
        lblBlockInfo.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblAnnouncement.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblBlockSuccess.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblOperationsNornal.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblBlockWarnings.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblNotificationDelay.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblWarning.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblBlockCritical.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblNoInternetConnection.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;
        lblServiceDownAlert.TextColor = MainLayoutVM.UserApplicationConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current.Resources["TextSecondary"] as Color;

        //Popup img close source
        ImgClose.Source = "close_" + (MainLayoutVM.UserApplicationConfiguration.IsDark ? "white" : "dark");

    }
    /// <summary>
    /// The close icon and the overlay both lead to the same dismiss routine.
    /// </summary>
    private async void OnClosePopupTapped(object sender, TappedEventArgs e)
    {
        await SkipPagePopupsAsync();
    }
    private async void OnOverlayTapped(object sender, TappedEventArgs e)
    {
        await SkipPagePopupsAsync();
    }
    /// <summary>
    /// Handles taps on the popup body so they do nothing.
    /// </summary>
    private async void OnPopupTapped(object sender, TappedEventArgs e)
    {
        // Do nothing, don't propagate the tap
    }
    /// <summary>
    /// The single place where dismissal happens; it awaits the wrapper's ClosePopupAsync, so the
    /// handlers finish only after that call completes.
    /// </summary>
    private async Task SkipPagePopupsAsync()
    {
        await _popupWrapper.ClosePopupAsync();
    }
}
