/*
 * Renders a routable page listing the external-link menu items from the shared layout view model
 * under a header with back and close icons. Which menu group is listed depends on whether the
 * current page name is the website page. On initialization the component subscribes to three
 * messenger messages. Page-state changes re-render it, configuration updates recompute the icon
 * size class and re-render, and the back-button message runs the same back navigation as the
 * header icons. Clicking a link does not navigate directly but forwards its route and title as a
 * navigation message. Dispose removes all three subscriptions.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

[Route("/dalvinor-website-external-links")]
public class DalvinorWebsiteExternalLinks : ComponentBase, IDisposable
{
    /// <summary>
    /// Scope attribute added with no value to each element this component renders directly, so its
    /// isolated CSS selectors match those elements.
    /// </summary>
    private const string CssScope = "b-iaztjve5mz";

    private string _iconCssStyle;
    private bool _disposed = false;
    /// <summary>
    /// Re-entry flag for MenuItemClicked; a second click arriving while a send is still running is
    /// ignored.
    /// </summary>
    private bool _processing = false;

    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private MainLayoutViewModel MainLayoutViewModel { get; set; }
    [Inject] private IWebsiteExternalLinksPagesFactory PagesFactory { get; set; }

    /// <summary>
    /// Exact string comparison, so any other page name, including different casing, counts as not
    /// the website.
    /// </summary>
    private bool _isWebsite => MainLayoutViewModel.CurrentPageName == "DALVINOR Website";

    protected override void OnInitialized()
    {
        base.OnInitialized();

        SetIconsCssClasses(MainLayoutViewModel.UserApplicationConfiguration.FontSize);

        // The IsRegistered checks matter because WeakReferenceMessenger throws when the same
        // recipient registers twice for one message type.
        if (!WeakReferenceMessenger.Default.IsRegistered<NavigationPageStateChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<NavigationPageStateChangedMessage>(this, async (r, m) =>
            {
                // Messages may arrive off the UI thread, so the re-render is marshalled through
                // InvokeAsync onto the renderer's context.
                await InvokeAsync(StateHasChanged);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, HandleUserConfigurationUpdatedMessage);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<BlazorPageBackButtonPressedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, async (r, m) =>
            {
                await NavigateBackAsync();
            });
        }
    }

    /// <summary>
    /// If a return page is recorded, it is restored as the current page and the sidebar selection
    /// is updated. When the current route contains either of the two host fragments, a modal
    /// websites page is pushed and browser history is left alone. Otherwise the return page is
    /// cleared and the page goes back through browser history.
    /// </summary>
    private async Task NavigateBackAsync()
    {
        MainLayoutViewModel.ExpandNavMenu(false, false);

        if (!string.IsNullOrEmpty(MainLayoutViewModel.PageToReturn))
        {
            MainLayoutViewModel.CurrentPageName = MainLayoutViewModel.PageToReturn;
            MainLayoutViewModel.SelectMenuItemForSidebarInWebView(MainLayoutViewModel.CurrentPageName);

            if (!string.IsNullOrEmpty(MainLayoutViewModel.CurrentPageRoute))
            {
                if (MainLayoutViewModel.CurrentPageRoute.Contains("union-portal.example") || MainLayoutViewModel.CurrentPageRoute.Contains("knowncrewmember"))
                {
                    MainLayoutViewModel.IsNavSideMenuCollapsed = true;
                    // The factory builds the modal page for the current route; the early return
                    // below skips history.back.
                    await Application.Current.MainPage.Navigation.PushModalAsync(PagesFactory.ConstructPage<WebsitesPage>(MainLayoutViewModel.CurrentPageRoute));
                    WeakReferenceMessenger.Default.Send(new CloseNavSideMenuMessage { CloseNavSideMenu = false });
                    return;
                }
            }

            MainLayoutViewModel.IsNavSideMenuCollapsed = false;
            // Clearing the return page means the next back press skips the restore branch and only
            // goes back in history.
            MainLayoutViewModel.PageToReturn = "";
        }

        // history.back is called through JS interop inside the web view.
        await JSRuntime.InvokeVoidAsync("history.back");
    }

    private void MenuItemClicked(NavMenuItemData menuItemDetails)
    {
        // For example, a double tap whose first send is still running makes the second call return
        // here without sending.
        if (_processing)
        {
            return;
        }

        _processing = true;

        try
        {
            var navMenuItemDetails = new NavMenuItemDetails()
            {
                Route = menuItemDetails.Route,
                Title = menuItemDetails.Title,
                NavigateToBlazorPageOnBackClick = true
            };

            WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(navMenuItemDetails));
        }
        finally
        {
            _processing = false;
        }
    }

    private void SetIconsCssClasses(ApplicationFontSizes fontSize)
    {
        // There is no default case, so any other font size leaves the previous class in place, or
        // null if none was ever set.
        switch (fontSize)
        {
            case ApplicationFontSizes.Small:
                _iconCssStyle = "icon-small";
                break;

            case ApplicationFontSizes.Medium:
                _iconCssStyle = "icon-medium";
                break;

            case ApplicationFontSizes.Large:
                _iconCssStyle = "icon-large";
                break;
        }
    }

    /// <summary>
    /// Declared async void because the messenger handler must return void; the font size is reread
    /// from the shared configuration instead of the message.
    /// </summary>
    private async void HandleUserConfigurationUpdatedMessage(object recipient, StateHasChangedMessage message)
    {
        SetIconsCssClasses(MainLayoutViewModel.UserApplicationConfiguration.FontSize);
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Sequence numbers are fixed literals. Numbers 30 to 34 repeat on every loop pass, which lets
    /// the diff match items by position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var isDark = MainLayoutViewModel.UserApplicationConfiguration.IsDark;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page " + (isDark ? "background-side-menu-dark" : "background-side-menu-light"));
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "header " + (isDark ? "background-color-dark" : "background-color-light"));
        builder.AddAttribute(5, CssScope);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "header-inner");
        builder.AddAttribute(8, CssScope);

        builder.OpenElement(9, "img");
        builder.AddAttribute(10, "class", "header-icon " + _iconCssStyle);
        // The header icon and the close button both call the same back navigation and do not await
        // the returned task.
        builder.AddAttribute(11, "onclick", new Action(() => { _ = NavigateBackAsync(); }));
        builder.AddAttribute(12, "src", MainLayoutViewModel.ShevronLeftIcon);
        builder.AddAttribute(13, CssScope);
        builder.CloseElement();

        builder.OpenComponent<MudText>(14);
        builder.AddComponentParameter(15, "Typo", Typo.h5);
        builder.AddComponentParameter(16, "Class", "title");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(18, MainLayoutViewModel.CurrentPageName);
        }));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "header-button");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _ = NavigateBackAsync(); }));
        builder.AddAttribute(22, CssScope);

        builder.OpenElement(23, "img");
        builder.AddAttribute(24, "class", "header-icon " + _iconCssStyle);
        builder.AddAttribute(25, "src", MainLayoutViewModel.MenuCloseIcon);
        builder.AddAttribute(26, CssScope);
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "menu-items");
        builder.AddAttribute(29, CssScope);

        // For example, a current page name of "DALVINOR Website" lists group 2, and any other name
        // lists group 3.
        var itemGroup = _isWebsite ? 2 : 3;

        // Hidden items are skipped, and the list keeps the view model's own sort order.
        foreach (var menuItem in MainLayoutViewModel.AllSortedNavMenuItems.Where(x => !x.IsHidden && x.ItemCurrentGroup == itemGroup))
        {
            builder.OpenComponent<LinkItem>(30);
            builder.AddComponentParameter(31, "IsDarkTheme", isDark);
            builder.AddComponentParameter(32, "MenuItemDetail", menuItem);
            builder.AddComponentParameter(33, "BadgeIcon", MainLayoutViewModel.MenuItemBadgeIcon);
            builder.AddComponentParameter(34, "OnItemClicked", EventCallback.Factory.Create<NavMenuItemData>(this, MenuItemClicked));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.CloseElement();
    }

    public void Dispose()
    {
        // SuppressFinalize follows the standard dispose pattern; the class declares no finalizer.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The _disposed flag turns repeat calls into no-ops, so unregistering happens at most
        // once.
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<NavigationPageStateChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
            }

            _disposed = true;
        }
    }
}
