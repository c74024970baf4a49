/*
 * Renders the dashboard route as a set of DashboardItem components, one per entry in
 * MainLayoutViewModel.DashboardItems, and turns a tapped item into a NavigationRouteMessage.
 * Initialization locks page scrolling through JavaScript, marks the dashboard as the current page
 * in the shared layout view model and registers three messenger handlers. Dispose clears the flag,
 * removes the registrations and unlocks scrolling. A DashboardInitializedMessage is sent only
 * after initialization, including InitializePapyrus, has finished.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Dashboard;

[Route("/dashboard")]
public class Dashboard : ComponentBase, IDisposable
{
    [Inject] DashboardViewModel DashboardViewModel { get; set; }
    [Inject] MainLayoutViewModel MainLayoutViewModel { get; set; }
    [Inject] ILogger Logger { get; set; }
    [Inject] NotificationListViewModel NotificationListViewModel { get; set; }
    [Inject] IWebsiteExternalLinksPagesFactory PagesFactory { get; set; }
    [Inject] IJSRuntime JsRuntime { get; set; }
    
    private bool _disposed;
    /// <summary>
    /// Passed to every item as IsImageLoadError; the connectivity handler only ever sets it to
    /// false.
    /// </summary>
    private bool _isLoadError;
    private bool _processing;

    protected override async Task OnInitializedAsync()
    {
        await JsRuntime.InvokeVoidAsync("lockScroll", "html", "block-scroll");
        MainLayoutViewModel.CurrentPageName = nameof(Dashboard);
        MainLayoutViewModel.SelectMenuItemForSidebarInWebView(MainLayoutViewModel.CurrentPageName);
        MainLayoutViewModel.ExpandNavMenu(false, false);
        // Lets other code force a re-render. InvokeAsync runs StateHasChanged on the renderer's
        // synchronization context, whatever thread sends the message.
        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) => await InvokeAsync(StateHasChanged));
        WeakReferenceMessenger.Default.Register<OpenLastSurveyMessage>(this, async (r, m) => await NotificationListViewModel.OpenLastSurveyAsync());
        WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, (r, m) =>
        {
            // Only the reconnect case is handled: it sets _isLoadError to false, and a lost
            // connection leaves the flag unchanged. No re-render is requested here.
            if (m.IsInternetAvailable)
            {
                _isLoadError = !m.IsInternetAvailable;
            }
        });
        MainLayoutViewModel.IsDashboardOpenedInBlazorWebview = true;
        DashboardViewModel.RefreshUnreadNotificationsAsync();
        await DashboardViewModel.InitializePapyrus();

        await base.OnInitializedAsync();

        WeakReferenceMessenger.Default.Send(new DashboardInitializedMessage());
    }

    /// <summary>
    /// Wraps the tapped item's route and title in NavMenuItemDetails with
    /// NavigateToBlazorPageOnBackClick set, and broadcasts them as a NavigationRouteMessage. The
    /// _processing flag rejects a call made while one is still sending, and the finally block
    /// clears it even if Send throws.
    /// </summary>
    private void DashItemClicked(DashboardItemData dashItemDetail)
    {
        if (_processing)
        {
            return;
        }

        _processing = true;

        try
        {
            NavMenuItemDetails navMenuItemDetails = new()
            {
                Route = dashItemDetail.Route,
                Title = dashItemDetail.Title,
                NavigateToBlazorPageOnBackClick = true
            };

            WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(navMenuItemDetails));
        }
        finally
        {
            _processing = false;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs its body once, because the _disposed flag turns repeated calls into no-ops. The
    /// unlockScroll call is started but not awaited, since Dispose is synchronous.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                MainLayoutViewModel.IsDashboardOpenedInBlazorWebview = false;
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<OpenLastSurveyMessage>(this);
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
                _ = JsRuntime.InvokeVoidAsync("unlockScroll", "html", "block-scroll");
            }
            _disposed = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The theme is read on every render, so a StateHasChangedMessage is enough to pick up a
        // theme change.
        var isDark = MainLayoutViewModel.UserApplicationConfiguration.IsDark;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main " + (isDark ? "background-main-dark" : "background-main-light"));
        builder.AddAttribute(2, "b-77bxlqr0bp");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "fixed-wrapper");
        builder.AddAttribute(5, "b-77bxlqr0bp");

        foreach (var dashItem in MainLayoutViewModel.DashboardItems)
        {
            builder.OpenComponent<DashboardItem>(6);
            builder.AddComponentParameter(7, nameof(DashboardItem.DashItemDetail), dashItem);
            builder.AddComponentParameter(8, nameof(DashboardItem.IsImageLoadError), _isLoadError);
            builder.AddComponentParameter(9, nameof(DashboardItem.IsDarkTheme), MainLayoutViewModel.UserApplicationConfiguration.IsDark);
            builder.AddComponentParameter(10, nameof(DashboardItem.OnItemClicked), EventCallback.Factory.Create<DashboardItemData>(this, DashItemClicked));
            builder.AddComponentParameter(11, nameof(DashboardItem.BadgeIcon), MainLayoutViewModel.MenuItemBadgeIcon);
            // An item is disabled only when DashboardViewModel reports no internet and its route
            // is not an offline page the factory has already loaded. For example, when offline, an
            // item whose route is an offline page already loaded stays enabled.
            builder.AddComponentParameter(12, nameof(DashboardItem.IsDisabled),
                !DashboardViewModel.IsInternetAvailable && !PagesFactory.IsOffLinePageAndAlreadyLoaded(dashItem.Route));
            builder.CloseComponent();
        }

        builder.AddMarkupContent(13, "<br b-77bxlqr0bp>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
