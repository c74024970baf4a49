/*
 * Shows an app status indicator message as a modal page, colored for the user's dark or light
 * theme. It closes when the status indicator service reports a change, when the close icon or
 * overlay is tapped, or when its button is tapped. It takes its logger, navigation wrapper and
 * service provider from the binding context passed to the constructor. The constructor subscribes
 * to status and display-change events, and OnDisappearing removes both subscriptions. Every close
 * goes through CloseAsync, and a ViewAll button then opens the feedback page.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.Feedback;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.Threading.Tasks;

using Color = Microsoft.Maui.Graphics.Color;

namespace DALVINOR.Inbox.Mobile.UI.Controls.Popups;

public partial class AppstatusIndicatorModal : ContentPage
{
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly AppStatusIndicatorPopupBindingContext _context;
    private readonly ILogger _logger;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Optional: resolved with GetService, so it stays null when no implementation is registered,
    /// and every use checks for null.
    /// </summary>
    private readonly IStatusIndicatorServive? _statusIndicatorServive;
    /// <summary>
    /// Raised by CloseAsync on every close path, before the navigation wrapper closes the page.
    /// </summary>
    public event Action? OnPopupDismiss;

    public AppstatusIndicatorModal(AppStatusIndicatorPopupBindingContext bindingContext)
    {
        // A failure anywhere in setup is logged instead of thrown, so the page may end up only
        // partly styled.
        try
        {
            InitializeComponent();
            BindingContext = bindingContext;

            _context = bindingContext;
            _mainLayoutViewModel = bindingContext.MainLayoutViewModel;
            _logger = bindingContext.Logger;
            _mainPageNavigation = bindingContext.MainPageNavigationWrapper;
            _serviceProvider = bindingContext.ServiceProvider;
            // GetService returns null rather than throwing when the service is not registered.
            _statusIndicatorServive = _serviceProvider.GetService<IStatusIndicatorServive>();

            if (_statusIndicatorServive != null)
            {
                _statusIndicatorServive.StatusChanged += StatusIndicatorServive_StatusChanged;
            }

            // Each color below takes the dark resource when IsDark is true and the light one
            // otherwise; `as Color` gives null if the resource is not a Color.
            LabelTitleText.TextColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["Primary"] as Color : Application.Current.Resources["TextPrimary"] as Color;
            LabelTimeText.TextColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["TextMenuTitleDark"] as Color : Application.Current.Resources["TextTertiary"] as Color;
            LabelBodyText.TextColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["TextMenuItemDark"] as Color : Application.Current.Resources["TextSecondary"] as Color;
            // The button caption comes from the enum value's description, and NextButtonTapped
            // checks the same value.
            PopupButton.Text = _context.ButtonType.GetDescription();
            PopupButton.TextColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["Primary"] as Color : Application.Current.Resources["TextPrimary"] as Color;

            Arrow.Fill = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["BackgroundSecondaryDark"] as Color : Application.Current.Resources["Primary"] as Color;
            Popup.BackgroundColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["BackgroundSecondaryDark"] as Color : Application.Current.Resources["Primary"] as Color;
            PopupFrame.BackgroundColor = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? Application.Current.Resources["BackgroundSecondaryDark"] as Color : Application.Current.Resources["Primary"] as Color;

            ImgClose.Source = _mainLayoutViewModel.UserApplicationConfiguration.IsDark ? "close_white" : "close_dark";

            // This handler is removed in OnDisappearing so display changes stop reaching the page
            // once it is hidden.
            DeviceDisplay.Current.MainDisplayInfoChanged += MainDisplayInfoChanged;
        }
        catch (Exception ex)
        {
            // Uses `?.` because setup can fail before _logger is assigned, for example inside
            // InitializeComponent.
            _logger?.LogError(ex, "Error while initializing app status indicators popup", ".ctor");
        }
    }

    private void StatusIndicatorServive_StatusChanged()
    {
        // Task.Run returns at once, so whoever raises StatusChanged is not held up. The close
        // itself is posted to the main thread because it drives page navigation.
        Task.Run(async () =>
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await SkipPagePopupsAsync();
            });
        });
    }

    private async void MainDisplayInfoChanged(object? sender, DisplayInfoChangedEventArgs e)
    {
        // After a display change such as rotation, the context recomputes the popup position, and
        // only then is the layout measured again.
        await _context.RecalculateLocation();
        InvalidateMeasure();
    }

    private async void NextButtonTapped(object sender, EventArgs e)
    {
        try
        {
            // The page always closes first. Only a ViewAll button goes on to open the feedback
            // page, and other button types just close.
            await CloseAsync();

            if (_context.ButtonType == AppStatusIndicatorPopupButtonType.ViewAll)
            {
                // The push is queued on the main thread after the close has finished, and it is
                // not animated (false).
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    FeedbackPage feedbackPage = new FeedbackPage(
                       _mainLayoutViewModel,
                       _mainLayoutViewModel.IncidentsViewModel,
                       _mainPageNavigation,
                       _logger,
                       _serviceProvider);
                    await Application.Current!.MainPage.Navigation.PushModalAsync(feedbackPage, false);
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while showing next feature popup", nameof(NextButtonTapped));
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

    /// <summary>
    /// Taps on the popup body are handled here with no action, while taps on the overlay close the
    /// page.
    /// </summary>
    private void OnPopupTapped(object sender, TappedEventArgs e)
    {
    }

    /// <summary>
    /// Shared by the close icon, the overlay tap and the status change handler; errors are logged
    /// rather than rethrown to these async void callers.
    /// </summary>
    private async Task SkipPagePopupsAsync()
    {
        try
        {
            await CloseAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while skipping page popups", nameof(SkipPagePopupsAsync));
        }
    }

    private async Task CloseAsync()
    {
        // Listeners are notified before the close call is awaited, so they hear of the dismissal
        // even if closing fails.
        OnPopupDismiss?.Invoke();

        await _mainPageNavigation.ClosePageAsync(false);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Undoes both subscriptions made in the constructor.
        DeviceDisplay.Current.MainDisplayInfoChanged -= MainDisplayInfoChanged;
        if (_statusIndicatorServive != null)
        {
            _statusIndicatorServive.StatusChanged -= StatusIndicatorServive_StatusChanged;
        }
    }
}
