using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

/// <summary>
/// The tour of new features: the feature popups (tooltips) from the "featurepopups" table that the
/// user has not acknowledged yet, shown page by page in their order once the user accepts the tour.
/// A shown tooltip is acknowledged at once ("acknowledgedpopups" table), so it is not shown again.
/// </summary>
public partial class FeaturePopupsViewModel : ObservableObject
{
    private readonly IDataSyncClient _dataSyncClient;
    private readonly IFeaturePopupsService _featurePopupsService;
    private readonly IPreferencesService _preferencesService;
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger _logger;

    /// <summary>
    /// Unacknowledged tooltips, ordered by PageOrder and then by PopupOrderWithinPage.
    /// </summary>
    private List<FeaturePopup> _unreadFeaturePopups = new();

    /// <summary>
    /// True while the tour runs, from "Show me" until its last tooltip is shown or skipped.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNewFeaturesPopupShowing))]
    private bool _isFeaturePopupsEnabled;

    /// <summary>
    /// Set when the start found new release notes for an existing user.
    /// </summary>
    [ObservableProperty]
    private bool _isExistingUserUpdatedApp;

    /// <summary>
    /// Set when that user tries to leave the about page while tooltips are unread: the offer of
    /// the tour is shown then.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNewFeaturesPopupShowing))]
    private bool _isUserNavigatingFromAboutPage;

    /// <summary>
    /// The tooltip shown last; null when no tour runs.
    /// </summary>
    [ObservableProperty]
    private FeaturePopup? _lastOpenedPopup;

    public FeaturePopupsViewModel(IDataSyncClient dataSyncClient, IFeaturePopupsService featurePopupsService,
        IPreferencesService preferencesService, ILogger logger, IServiceProvider serviceProvider)
    {
        _dataSyncClient = dataSyncClient;
        _featurePopupsService = featurePopupsService;
        _preferencesService = preferencesService;
        _logger = logger;
        _serviceProvider = serviceProvider;
        // The popup service shows the tooltips and hands the modal back to this view model.
        _featurePopupsService.FeaturePopupsViewModel = this;
    }

    public bool UserHasUnreadFeaturePopups => _unreadFeaturePopups.Count > 0;

    /// <summary>
    /// The offer of the tour ("Welcome to new Release!").
    /// </summary>
    public bool IsNewFeaturesPopupShowing => IsUserNavigatingFromAboutPage && UserHasUnreadFeaturePopups && !IsFeaturePopupsEnabled;

    /// <summary>
    /// Called after sign-in and on start: no tour runs, and the tooltips are pulled anew.
    /// </summary>
    public async Task InitializeViewModelAsync()
    {
        IsFeaturePopupsEnabled = false;
        IsUserNavigatingFromAboutPage = false;
        LastOpenedPopup = null;
        await FetchFeaturePopupsAsync();
    }

    /// <summary>
    /// Pulls the tooltips and the user's acknowledgements, then keeps the unacknowledged ones.
    /// </summary>
    public async Task FetchFeaturePopupsAsync()
    {
        try
        {
            await _dataSyncClient.PushAcknowledgedPopupsAsync();
            await _dataSyncClient.PullFeaturePopupsAsync();
            await _dataSyncClient.PullAcknowledgedPopupsAsync();

            var featurePopups = await _dataSyncClient.GetFeaturePopupsAsync() ?? new();
            var acknowledgedIds = (await _dataSyncClient.GetAcknowledgedPopupsAsync() ?? new())
                .Select(acknowledged => acknowledged.FeaturePopupId)
                .ToHashSet();

            _unreadFeaturePopups = featurePopups
                .Where(popup => !acknowledgedIds.Contains(popup.Id))
                .OrderBy(popup => popup.PageOrder)
                .ThenBy(popup => popup.PopupOrderWithinPage)
                .Select(ToFeaturePopup)
                .ToList();
            OnPropertyChanged(nameof(UserHasUnreadFeaturePopups));
            OnPropertyChanged(nameof(IsNewFeaturesPopupShowing));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while fetching feature popups.", nameof(FetchFeaturePopupsAsync));
        }
    }

    /// <summary>
    /// "Show me": starts the tour on the page of the first unread tooltip.
    /// </summary>
    public async Task ShowFirstTooltipAsync()
    {
        IsUserNavigatingFromAboutPage = false;
        var firstPopup = _unreadFeaturePopups.FirstOrDefault();
        if (firstPopup is null)
        {
            return;
        }

        IsFeaturePopupsEnabled = true;
        WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
        {
            Title = ApplicationRoutes.GetNameByRoute(firstPopup.PageRoute),
            Route = firstPopup.PageRoute
        }));
        await ShowNextTooltipForCurrentPageAsync(firstPopup.PageRoute);
    }

    /// <summary>
    /// Shows the next unread tooltip of the page (an address or route; without one, the page of
    /// the last tooltip). A tooltip whose action says it can't be shown now is acknowledged and
    /// passed over. The tour ends when no tooltip is left.
    /// </summary>
    public async Task ShowNextTooltipForCurrentPageAsync(string? pageRoute = null)
    {
        if (!IsFeaturePopupsEnabled)
        {
            return;
        }

        try
        {
            var route = pageRoute is null ? LastOpenedPopup?.PageRoute : ToPageRoute(pageRoute);
            FeaturePopup? nextPopup;
            while ((nextPopup = _unreadFeaturePopups.FirstOrDefault(popup => popup.PageRoute == route)) is not null)
            {
                var canBeShown = await CanExecuteActionAsync(nextPopup);
                await AcknowledgeAsync(nextPopup);
                if (!canBeShown)
                {
                    continue;
                }

                // "Next" while the page has more tooltips, "Got it" on its last one.
                nextPopup.ButtonType = _unreadFeaturePopups.Any(popup => popup.PageRoute == route)
                    ? FeaturePopupButtonType.Next
                    : FeaturePopupButtonType.Finish;
                LastOpenedPopup = nextPopup;
                await _featurePopupsService.ShowFeaturePopup(nextPopup);
                break;
            }

            if (!UserHasUnreadFeaturePopups)
            {
                EndTour();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while showing the next feature popup.", nameof(ShowNextTooltipForCurrentPageAsync));
        }
    }

    /// <summary>
    /// The close button and the overlay of a tooltip: the page's other tooltips are not shown.
    /// </summary>
    public async Task SkipCurrentPageTooltipsAsync()
    {
        await MarkAsReadPageTooltipsAsync(LastOpenedPopup?.PageRoute);
    }

    /// <summary>
    /// Acknowledges the unread tooltips of a page; with no page, all of them (the tour is
    /// declined).
    /// </summary>
    public async Task MarkAsReadPageTooltipsAsync(string? pageRoute)
    {
        try
        {
            IsUserNavigatingFromAboutPage = false;
            var route = pageRoute is null ? null : ToPageRoute(pageRoute);
            foreach (var popup in _unreadFeaturePopups.Where(popup => route is null || popup.PageRoute == route).ToList())
            {
                await AcknowledgeAsync(popup);
            }

            if (route is null || !UserHasUnreadFeaturePopups)
            {
                EndTour();
            }

            WeakReferenceMessenger.Default.Send(new StateHasChangedMessage());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while marking feature popups as read.", nameof(MarkAsReadPageTooltipsAsync));
        }
    }

    private void EndTour()
    {
        IsFeaturePopupsEnabled = false;
        LastOpenedPopup = null;
    }

    private async Task<bool> CanExecuteActionAsync(FeaturePopup popup)
    {
        var actionsService = _serviceProvider.GetService<IFeaturePopupsActionsService>();
        if (actionsService is null || !actionsService.FeaturePopupsActions.TryGetValue(popup.Id, out var action))
        {
            return true;
        }

        return await action.CanExecute();
    }

    private async Task AcknowledgeAsync(FeaturePopup popup)
    {
        _unreadFeaturePopups.Remove(popup);
        OnPropertyChanged(nameof(UserHasUnreadFeaturePopups));
        OnPropertyChanged(nameof(IsNewFeaturesPopupShowing));

        await _dataSyncClient.MarkPopupAsReadAsync(new DataSyncAcknowledgedPopupDto
        {
            UserId = _preferencesService.LoggedInUserId,
            FeaturePopupId = popup.Id
        });
        await _dataSyncClient.PushAcknowledgedPopupsAsync();
    }

    /// <summary>
    /// A page's route as the tooltips name it: "/dashboard" for "https://0.0.0.1/dashboard".
    /// </summary>
    private static string ToPageRoute(string pageRoute)
    {
        return pageRoute.Contains("://") ? new Uri(pageRoute).AbsolutePath : pageRoute;
    }

    private static FeaturePopup ToFeaturePopup(DataSyncFeaturePopupDto popup)
    {
        return new FeaturePopup
        {
            Id = popup.Id,
            ArrowCoordinates = new System.Drawing.PointF(popup.ArrowCoordinates?.X ?? 0, popup.ArrowCoordinates?.Y ?? 0),
            PopupCoordinates = new System.Drawing.PointF(popup.PopupCoordinates?.X ?? 0, popup.PopupCoordinates?.Y ?? 0),
            TitleText = popup.TitleText,
            BodyText = popup.BodyText,
            PageRoute = popup.PageRoute,
            PageOrder = popup.PageOrder,
            PopupOrderWithinPage = popup.PopupOrderWithinPage,
            ArrowDirection = popup.ArrowDirection,
            TargetElementSelector = popup.TargetElementSelector
        };
    }
}
