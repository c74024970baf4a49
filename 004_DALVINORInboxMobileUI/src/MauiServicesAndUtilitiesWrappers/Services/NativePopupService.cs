/*
 * Shows the app's native popups and modals. The generic login, confirmation, error and
 * MyDomicileRep popups are awaited until closed through the toolkit's ShowPopupAsync. Feature and
 * status popups are built with computed coordinates and queued as modal pages on the main thread
 * without waiting. The status popup keeps state across calls: CalculateStatusPopupPosition fills
 * arrow_x and popup_x, and ShowAppStatusInfo stores the modal and marks it visible. The dismiss
 * handler clears that flag, and the display-change handler clears it and also closes the modal.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using App = Microsoft.Maui.Controls.Application;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class NativePopupService : INativePopupService, IFeaturePopupsService
{
    /// <summary>
    /// Must be assigned before ShowFeaturePopup is called, which otherwise throws.
    /// </summary>
    public FeaturePopupsViewModel? FeaturePopupsViewModel { get; set; }
    public string? CurrentPage { get; set; } = null;

    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly ILogger _logger;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly IJsContextService _jsContextService;
    private readonly IStatusIndicatorServive _indicatorServive;
    private readonly IServiceProvider _serviceProvider;
    private double _safeAreaTopHeight;

    private AppstatusIndicatorModal popup;
    /// <summary>
    /// Horizontal positions of the status popup's arrow and body, written by
    /// CalculateStatusPopupPosition just before each status popup is built.
    /// </summary>
    private double arrow_x = 0;
    private double popup_x = 0;
    private AppStatusIndicatorPopupBindingContext popupBindingContext;

    /// <summary>
    /// True from the moment a status modal is queued until it reports dismissal or the display
    /// changes. It keeps the display handler from popping a modal when no status popup is shown.
    /// </summary>
    private bool isPopupVisible = false;

    public NativePopupService(MainLayoutViewModel mainLayoutViewModel,
        ILogger logger,
        IMainPageNavigationWrapper mainPageNavigation,
        IJsContextService jsContextService,
        IStatusIndicatorServive indicatorServive,
        IServiceProvider serviceProvider)
    {
        _mainLayoutViewModel = mainLayoutViewModel;
        _logger = logger;
        _mainPageNavigation = mainPageNavigation;
        _jsContextService = jsContextService;
        _indicatorServive = indicatorServive;
        _serviceProvider = serviceProvider;
    }

    public async Task ShowUnsuccessfulLoginPopupAsync(string bodyText)
    {
        try
        {
            // A one-button popup; once it closes, the device vibrates and the popup is disposed.
            // Failures are only logged, so callers never see an exception.
            var popupBindingContext = new GenericPopupBindingContext
            {
                TitleText = "Wrong PIN",
                BodyText = bodyText,
                Button2Text = "Ok",
                MainLayoutViewModel = _mainLayoutViewModel
            };

            var popup = new GenericPopup(popupBindingContext);

            await App.Current.MainPage.ShowPopupAsync(popup);
            SystemUtilities.Vibrate();
            popup.Dispose();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing unsuccessful login popup.", nameof(ShowUnsuccessfulLoginPopupAsync));
        }

    }

    public async Task<bool> ShowConfirmationPopupAsync()
    {
        try
        {
            // Copies the layout view model's current user configuration into its observable
            // properties before the popup binds to it.
            _mainLayoutViewModel.UpdateObservableProperties(_mainLayoutViewModel.UserApplicationConfiguration);

            var popupBindingContext = new GenericPopupBindingContext
            {
                TitleText = "Reset PIN?",
                BodyText = "Your authorization settings will be reset",
                Button1Text = "Cancel",
                Button2Text = "Confirm",
                MainLayoutViewModel = _mainLayoutViewModel
            };

            var popup = new GenericPopup(popupBindingContext);
            var popupResult = await App.Current.MainPage.ShowPopupAsync(popup);
            popup.Dispose();
            // A null result counts as not confirmed. Any other result is cast to bool; a non-bool
            // value throws into the catch, which returns false.
            return popupResult != null && (bool)popupResult;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing confirmation popup", nameof(ShowConfirmationPopupAsync));
            return false;
        }

    }

    public async Task ShowFeaturePopup(Core.Models.FeaturePopup.FeaturePopup featurePopup)
    {
        // This check sits outside the try, so the ArgumentException reaches the caller instead of
        // being logged.
        if (FeaturePopupsViewModel == null)
        {
            throw new ArgumentException("Feature popups view model cannot be null");
        }

        try
        {
            var popupBindingContext = new FeaturePopupBindingContext
            {
                Id = featurePopup.Id,
                TitleText = featurePopup.TitleText,
                BodyText = featurePopup.BodyText,
                ButtonType = featurePopup.ButtonType,
                MainLayoutViewModel = _mainLayoutViewModel,
                FeaturePopupsViewModel = FeaturePopupsViewModel,
                MainPageNavigationWrapper = _mainPageNavigation,
                Logger = _logger,
                JsContextService = _jsContextService,
                FeaturePopupArrowCoordinates = new CustomizedPoint(featurePopup.ArrowCoordinates.X, featurePopup.ArrowCoordinates.Y),
                FeaturePopupPopupCoordinates = new CustomizedPoint(featurePopup.PopupCoordinates.X, featurePopup.PopupCoordinates.Y),
                PopupTriangleDirection = (int)featurePopup.ArrowDirection,
                TargetElementSelector = featurePopup.TargetElementSelector
            };
            // The binding context's location is recalculated and awaited before the modal is built
            // from it.
            await popupBindingContext.RecalculateLocation();

            var popup = new FeatureModal(popupBindingContext);
            // The push is only queued on the main thread. This method returns before the modal
            // appears, and a failed push is not caught by the catch below.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await App.Current.MainPage.Navigation.PushModalAsync(popup, false);
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing feature popup", nameof(ShowFeaturePopup));
        }
    }
    
    public async Task ShowBasicPopup(string bodyText)
    {
        // Unlike the other generic popups, this one has no try block, so errors while showing it
        // reach the caller.
        var popupBindingContext = new GenericPopupBindingContextCommon
        {
            TitleText = "Error",
            BodyText = bodyText,
            Button2Text = "OK",
        };
        var popup = new GenericPopupCommon(popupBindingContext);
        await App.Current.MainPage.ShowPopupAsync(popup);
        SystemUtilities.Vibrate();
        popup.Dispose();
    }

    public async Task ShowAppStatusInfo()
    {
        try
        {
            // Removing the handler before adding it leaves exactly one subscription, however often
            // the status popup is opened.
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;

            CalculateStatusPopupPosition();

            popupBindingContext = new AppStatusIndicatorPopupBindingContext
            {
                TitleText = _indicatorServive.IncidentForDisplay.Name,
                Time = DateTimeUtilities.GetTimeWhenOpened(_indicatorServive.IncidentForDisplay.WhenOpened),
                BodyText = _indicatorServive.IncidentForDisplay.Message,
                MainLayoutViewModel = _mainLayoutViewModel,
                MainPageNavigationWrapper = _mainPageNavigation,
                Logger = _logger,
                JsContextService = _jsContextService,
                StatusIndicatorPopupArrowCoordinates = new CustomizedPoint((float)arrow_x, (float)_mainLayoutViewModel.NavBarHeight - 16),
                StatusIndicatorPopupPopupCoordinates = new CustomizedPoint((float)popup_x, (float)_mainLayoutViewModel.NavBarHeight),
                PopupTriangleDirection = 180,
                ServiceProvider = _serviceProvider
            };
            await popupBindingContext.RecalculateLocation();

            // The retry button appears only for a Critical incident whose name contains "Internet"
            // (case-sensitive); all others get the button that lists all incidents.
            if (_indicatorServive.IncidentForDisplay.Severity == Severity.Critical && _indicatorServive.IncidentForDisplay.Name.Contains("Internet"))
            {
                popupBindingContext.ButtonType = Core.Enums.AppStatusIndicatorPopupButtonType.Retry;
            }
            else
            {
                popupBindingContext.ButtonType = Core.Enums.AppStatusIndicatorPopupButtonType.ViewAll;
            }

            // Each call builds a new modal and replaces the stored one, so the dismiss handler
            // below is attached to the new instance.
            popup = new AppstatusIndicatorModal(popupBindingContext);

            popup.OnPopupDismiss -= Popup_OnPopupDismiss;
            popup.OnPopupDismiss += Popup_OnPopupDismiss;

            isPopupVisible = true;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await App.Current.MainPage.Navigation.PushModalAsync(popup, false);
            });
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing feature popup", nameof(ShowAppStatusInfo));
        }
    }

    private void Popup_OnPopupDismiss()
    {
        isPopupVisible = false;
    }

    private void DeviceDisplay_MainDisplayInfoChanged(object? sender, DisplayInfoChangedEventArgs e)
    {
        // The status popup's coordinates were computed for the earlier display, so a visible one
        // is closed. The flag is cleared first so a burst of change events pops only once.
        if (!isPopupVisible) return;
        isPopupVisible = false;
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await App.Current.MainPage.Navigation.PopModalAsync();
        });
    }

    /// <summary>
    /// Both layouts place the arrow StatusArrowIconOffset in from the right edge. Portrait centres
    /// the popup; any other orientation right-aligns it with a 16 margin. Example with width 1080,
    /// popup width 320 and offset 60 in portrait: arrow_x = 1020 and popup_x = (1080 - 320) / 2 =
    /// 380. In landscape with width 2340: popup_x = 2340 - 320 - 16 = 2004.
    /// </summary>
    private void CalculateStatusPopupPosition()
    {
        arrow_x = 0;
        popup_x = 0;
        var screenWidthInPixels = DeviceDisplayHelper.GetDeviceDisplayWidthInPixels();

        var orientation = DeviceDisplay.MainDisplayInfo.Orientation;
        var popupWidth = PopupsHelper.GetAppStatusIndicatorPopuupWidth();
        var appStatusIconPaddingEnd = 16f; // adds the second padding from child to parent end

        if (orientation == DisplayOrientation.Portrait)
        {
            arrow_x = screenWidthInPixels - _mainLayoutViewModel.StatusArrowIconOffset;
            popup_x = (screenWidthInPixels - popupWidth) / 2;
        }
        else
        {
            arrow_x = screenWidthInPixels - _mainLayoutViewModel.StatusArrowIconOffset;
            popup_x = screenWidthInPixels - popupWidth - appStatusIconPaddingEnd;
        }
    }

    public async Task ShowMyDomicileRep()
    {
        // The view model is resolved from the service provider, and the popup is awaited until
        // closed before the vibration.
        var popupBindingContext = _serviceProvider.GetService<MyDomicileRepViewModel>();
        var popup = new MyDomicileRepPopup(popupBindingContext);
        await App.Current.MainPage.ShowPopupAsync(popup);
        SystemUtilities.Vibrate();
    }
}
