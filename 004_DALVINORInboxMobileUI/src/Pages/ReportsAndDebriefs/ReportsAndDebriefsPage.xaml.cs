/*
 * Code-behind for a page that shows an item grid bound to ReportsAndDebriefsViewModel, alongside a
 * sidebar and navigation bar bound to MainLayoutViewModel. The constructor sets the bindings and
 * attaches the sidebar and menu-button handlers. The first OnAppearing starts two background
 * tasks: one refreshes the unread notification count and the other builds the sidebar menu. Later
 * appearances only clear IsPresented. IsPresented is toggled by the menu button and cleared by the
 * close button, by Manage Apps, and by tapping the current page's item. The grid's column span is
 * recalculated from the display width at construction and on every size allocation.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using IView = Microsoft.Maui.IView;
using Microsoft.AspNetCore.Components;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;

public partial class ReportsAndDebriefsPage
{
    #region Private Fields

    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly ILogger _logger;
    private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
    private readonly ReportsAndDebriefsViewModel _reportsAndDebriefsViewModel;
    private readonly IWebsiteExternalLinksPagesFactory _websiteExternalLinksPagesFactory;

    /// <summary>
    /// Set on the first OnAppearing so the background loading runs once per page instance.
    /// </summary>
    private bool _hasAlreadyAppeared;

    #endregion

    #region Constructor

    public ReportsAndDebriefsPage(MainLayoutViewModel mainLayoutViewModel, ILogger logger, IMainPageNavigationWrapper mainPageNavigationWrapper, ReportsAndDebriefsViewModel reportsAndDebriefsViewModel, IWebsiteExternalLinksPagesFactory websiteExternalLinksPagesFactory)
    {
        _mainLayoutViewModel = mainLayoutViewModel;
        _logger = logger;
        _mainPageNavigationWrapper = mainPageNavigationWrapper;
        _reportsAndDebriefsViewModel = reportsAndDebriefsViewModel;
        _websiteExternalLinksPagesFactory = websiteExternalLinksPagesFactory;

        InitializeComponent();
        // The page itself binds to the reports view model, while the sidebar and navigation bar
        // are given the layout view model below.
        BindingContext = reportsAndDebriefsViewModel;

        // Called here so the grid has a span before the first OnSizeAllocated, which sets it
        // again.
        SetGridItemsLayout();

        SidebarPage.BindingContext = _mainLayoutViewModel;
        SidebarPage.ImgBtnEdit.Clicked += ManageAppsClicked;
        SidebarPage.ImgBtnClose.Clicked += CloseMenuClicked;

        MainNavigationBar.BindingContext = mainLayoutViewModel;
        // The navigation bar takes an EventCallback, so the handler is wrapped with this page as
        // the receiver.
        MainNavigationBar.OnMenuButtonClicked = EventCallback.Factory.Create(this, MenuButtonClicked);
    }

    #endregion

    #region Event Handlers

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Applied on every appearance, including repeat ones, before the early return.
        Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

        if (_hasAlreadyAppeared)
        {
            IsPresented = false;

            return;
        }

        _hasAlreadyAppeared = true;

        // Neither task is awaited, so OnAppearing returns before the count or the menu is ready.
        Task.Run(_mainLayoutViewModel.UpdateUnreadNotificationsCountFromRemoteTableAsync);
        Task.Run(PopulateSideMenuAsync);
    }

    private async void ManageAppsClicked(object? sender, EventArgs e)
    {
        IsPresented = false;

        try
        {
            _mainLayoutViewModel.IsLoading = true;

            // The awaited task finishes once navigation is queued on the main thread, so IsLoading
            // returns to false without waiting for OpenPageAsync.
            await Task.Run(() =>
            {
                _mainLayoutViewModel.ManageableAppItems.Clear();

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _mainPageNavigationWrapper.OpenPageAsync(new AppsManagingPage(_mainLayoutViewModel, _mainPageNavigationWrapper));
                });
            });

            _mainLayoutViewModel.IsLoading = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occured when try open modal popup inside maui page from ReportsAndDebriefsPage", nameof(ManageAppsClicked));
        }
    }

    private void MenuButtonClicked()
    {
        IsPresented = !IsPresented;
    }

    private void CloseMenuClicked(object? sender, EventArgs e)
    {
        IsPresented = false;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds a new StackLayout from SidebarInWebViewItems and replaces the sidebar's menu content
    /// with it; only the final add is marshalled to the main thread.
    /// </summary>
    private async Task PopulateSideMenuAsync()
    {
        if (SidebarPage.slMenuItems.Children.Any())
            SidebarPage.slMenuItems.Children.Clear();

        var menuItemsList = new StackLayout() { IgnoreSafeArea = true };

        foreach (var item in _mainLayoutViewModel.SidebarInWebViewItems)
        {
            // Item types other than these three add nothing to the list.
            switch (item.ItemType)
            {
                case SideMenuItemType.MenuItem:

                    var sidebarViewItem = new SideMenuItemView { NavMenuItem = item };

                    var menuItemTapGestureRecognizer = new TapGestureRecognizer();
                    menuItemTapGestureRecognizer.Tapped += async (s, a) =>
                    {
                        // Tapping the item for the page already shown just closes the sidebar.
                        if (item.Title == _mainLayoutViewModel.CurrentPageName)
                        {
                            IsPresented = false;

                            return;
                        }

                        var contentView = s as ContentView;

                        // The animation is skipped when IsOffLineNavigationDisabled returns true,
                        // but NavigateToMenuItem still executes below in both cases.
                        if (!WebViewHelpers.IsOffLineNavigationDisabled(item.Title, item.Route, _mainLayoutViewModel.IsInternetAvailable, _websiteExternalLinksPagesFactory))
                            await SystemUtilities.AnimateAsync(contentView);

                        await Task.Run(() =>
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                _mainLayoutViewModel.NavigateToMenuItem.Execute(item);
                            });
                        });
                    };
                    sidebarViewItem.GestureRecognizers.Add(menuItemTapGestureRecognizer);

                    // The choice between the two colour bindings is made once from IsSelected at
                    // build time. Afterwards the binding follows changes to the chosen colour
                    // property, not to IsSelected.
                    sidebarViewItem.SetBinding(VisualElement.BackgroundColorProperty, item.IsSelected ? new Binding(nameof(MainLayoutViewModel.MenuItemSelectedBackground), source: _mainLayoutViewModel) : new Binding(nameof(MainLayoutViewModel.BrowserSplashBackground), source: _mainLayoutViewModel));
                    menuItemsList.Children.Add(sidebarViewItem);

                    break;
                case SideMenuItemType.MenuSectionTitle:

                    var menuItemTitleView = new MenuSectionTitleView { SectionTitle = item.Title };
                    menuItemsList.Children.Add(menuItemTitleView);

                    break;
                case SideMenuItemType.MenuSectionSeparator:

                    var menuItemSeparatorView = new MenuSectionSeparatorView();
                    menuItemsList.Children.Add(menuItemSeparatorView);

                    break;
            }
        }

        // The whole list is added as a single child of slMenuItems.
        MainThread.BeginInvokeOnMainThread(() => SidebarPage.slMenuItems.Children.Add(menuItemsList));
    }

    /// <summary>
    /// Only sets the status bar colour to BrowserNavBarBackground through the dispatcher; no margin
    /// is changed.
    /// </summary>
    private void UpdatePageTopMargin()
    {
        Dispatcher.Dispatch(() =>
        {
            CommunityToolkit.Maui.Core.Platform.StatusBar.SetColor(_mainLayoutViewModel.BrowserNavBarBackground);
        });
    }

    /// <summary>
    /// Runs on every layout size change, so the status bar colour and grid span are refreshed after
    /// a resize.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        UpdatePageTopMargin();
        SetGridItemsLayout();
    }

    private void SetGridItemsLayout()
    {
        // MainDisplayInfo.Width is the full display width in pixels, not the page's allocated
        // width.
        var currentWidth = DeviceDisplay.MainDisplayInfo.Width;

        // Cases are tested in order, so any width from 751 to 1320 gives span 4. For example, 1080
        // gives 4, 1500 gives 5, and 2000 falls to the default of 6.
        switch (currentWidth)
        {
            case <= 750:
                GridItemsLayout.Span = 3;

                break;
            case <= 1179:
            case <= 1206:
            case <= 1320:
                GridItemsLayout.Span = 4;

                break;
            case <= 1640:
                GridItemsLayout.Span = 5;

                break;
            default:
                GridItemsLayout.Span = 6;

                break;
        }
    }

    #endregion
}
