
/*
 * A modal page that shows one feature tooltip, driven by the FeaturePopupBindingContext it is
 * given. The constructor binds the page, takes the button label from the description of
 * ButtonType, applies colours and subscribes to display changes; OnDisappearing removes that
 * subscription. A display change asks the context to recompute the location and then remeasures
 * the page. Tapping the button closes the page and, for a Next button, asks the view model for the
 * next tooltip. Tapping the close icon or the overlay closes the page and skips the remaining
 * tooltips for the current page.
 */
using System.Drawing;
using Color = Microsoft.Maui.Graphics.Color;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Maui.Layouts;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using CommunityToolkit.Maui;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public partial class FeatureModal : ContentPage
{
    private readonly FeaturePopupsViewModel _featurePopupsViewModel;
    private readonly ILogger _logger;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly FeaturePopupBindingContext _context;

    /// <summary>
    /// Setup errors are logged and not thrown, so the page can still appear partly set up; _logger
    /// is used with ?. because the failure may happen before it is assigned.
    /// </summary>
    public FeatureModal(FeaturePopupBindingContext bindingContext)
    {
        try
        {
            InitializeComponent();

            BindingContext = bindingContext;
            _context = bindingContext;
            _featurePopupsViewModel = bindingContext.FeaturePopupsViewModel;
            _logger = bindingContext.Logger;
            _mainPageNavigation = bindingContext.MainPageNavigationWrapper;

            PopupButton.Text = EnumUtilities.GetDescription(_context.ButtonType);

            // The as cast gives null when the resource is not a Color.
            Arrow.Fill = Application.Current.Resources["TextSecondary"] as Color;
            Popup.BackgroundColor = Application.Current.Resources["TextSecondary"] as Color;

            // This handler is attached to the shared DeviceDisplay instance, so it must be removed
            // in OnDisappearing or it keeps firing for a closed page.
            DeviceDisplay.Current.MainDisplayInfoChanged += MainDisplayInfoChanged;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error while initializing feature popup");
        }
    }


    private async void MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
    {
        await _context.RecalculateLocation();

        // Remeasuring lets the layout use the new bounds after a rotation or resize.
        InvalidateMeasure();
    }

    private async void NextButtonTapped(object sender, EventArgs e)
    {
        try
        {
            // The page is always closed first; only a Next button goes on to the following
            // tooltip, and any other button type just dismisses.
            await CloseAsync();

            if (_context.ButtonType == FeaturePopupButtonType.Next)
            {
                await _featurePopupsViewModel.ShowNextTooltipForCurrentPageAsync();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing next feature popup");
        }
    }

    private async void OnClosePopupTapped(object sender, TappedEventArgs e)
    {
        await SkipPagePopupsAsync();
    }

    private async void OnOverlayTapped(object sender, TappedEventArgs e)
    {
        await SkipPagePopupsAsync();
    }

    private void OnPopupTapped(object sender, TappedEventArgs e)
    {
        //Do nothing. This will prevent this tap gesture from 
        //interfering with Overlay tap gesture
    }

    /// <summary>
    /// Shared by the close and overlay taps: the page closes first, then the view model drops the
    /// page's remaining tooltips, and an error in either step is logged.
    /// </summary>
    private async Task SkipPagePopupsAsync()
    {
        try
        {
            await CloseAsync();
            await _featurePopupsViewModel.SkipCurrentPageTooltipsAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while skipping page popups");
        }
    }
    private async Task CloseAsync()
    {
        // Closing without animation hides the page at once.
        await _mainPageNavigation.ClosePageAsync(animated: false);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Undoes the subscription made in the constructor.
        DeviceDisplay.Current.MainDisplayInfoChanged -= MainDisplayInfoChanged;
    }
}
