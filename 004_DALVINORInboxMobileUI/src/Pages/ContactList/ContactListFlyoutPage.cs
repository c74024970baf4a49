/*
 * Hosts the contact list as the detail page of a flyout, with a sidebar page as the flyout pane
 * and the main layout view model as binding context. The constructor wires the sidebar's edit and
 * close buttons. The first appearance starts background tasks that refresh the unread notification
 * count and build the sidebar menu from the view model's sidebar items; later appearances only
 * close the flyout. Each menu item navigates through the view model's command when tapped, and the
 * edit button opens the apps managing page through the navigation wrapper. The Android soft input
 * mode is switched while the page is shown and restored when it leaves.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.Common;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Maui.ApplicationModel;
using Application = Microsoft.Maui.Controls.Application;
using FlyoutPage = Microsoft.Maui.Controls.FlyoutPage;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

public class ContactListFlyoutPage : FlyoutPage
{
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly ILogger _logger;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly SidebarNavigationPage _sidebarNavigationPage;

    /// <summary>
    /// Set on the first OnAppearing so the remote refresh and the sidebar build run once per page
    /// instance; later appearances only hide the flyout.
    /// </summary>
    private bool _hasAlreadyAppeared;

    public ContactListFlyoutPage(MainLayoutViewModel mainLayoutViewModel, ILogger logger, IMainPageNavigationWrapper mainPageNavigation,
        IContactListPageService contactListPageService)
    {
        _mainLayoutViewModel = mainLayoutViewModel;
        _logger = logger;
        _mainPageNavigation = mainPageNavigation;
        _sidebarNavigationPage = new SidebarNavigationPage();

        BindingContext = _mainLayoutViewModel;

        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.FlyoutPage.SetApplyShadow(On<iOS>(), true);
        // The contact list page service receives this flyout page and returns the page shown as
        // the detail.
        Detail = contactListPageService.GetContactListPage(this);
        Flyout = _sidebarNavigationPage;

        _sidebarNavigationPage.ImgBtnEdit.Clicked += ManageAppsClicked;
        _sidebarNavigationPage.ImgBtnClose.Clicked += CloseMenuClicked;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        //This line to override the mode change by DrawerLayout
        Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Unspecified);
        
        if (_hasAlreadyAppeared)
        {
            IsPresented = false;
            return;
        }

        _hasAlreadyAppeared = true;
        // Both tasks are started without awaiting, so OnAppearing returns at once; the sidebar
        // fills in when the add queued to the main thread runs.
        Task.Run(_mainLayoutViewModel.UpdateUnreadNotificationsCountFromRemoteTableAsync);
        Task.Run(PopulateSideMenuAsync);
    }

    protected override void OnDisappearing()
    {
        // Restores the Resize adjust mode that OnAppearing replaced with Unspecified, before the
        // base handling runs.
        Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        base.OnDisappearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        UpdatePageTopMargin();
    }

    /// <summary>
    /// Rebuilds the sidebar menu from SidebarInWebViewItems. Any earlier content in slMenuItems is
    /// removed, and a new StackLayout gets one view per item according to its ItemType. That layout
    /// is then added to slMenuItems on the main thread. An item whose type is not one of the three
    /// handled cases adds nothing.
    /// </summary>
    private void PopulateSideMenuAsync()
    {
        if (_sidebarNavigationPage.slMenuItems.Children.Any())
        {
            _sidebarNavigationPage.slMenuItems.Children.Clear();
        }

        var menuItemsList = new StackLayout();

        foreach (var item in _mainLayoutViewModel.SidebarInWebViewItems)
        {
            switch (item.ItemType)
            {
                case SideMenuItemType.MenuItem:
                {
                    SideMenuItemView sideMenuItemView = new()
                    {
                        NavMenuItem = item
                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += async (s, e) =>
                    {
                        // Tapping the entry for the page already shown only closes the flyout,
                        // without animating or navigating again.
                        if (item.Title == _mainLayoutViewModel.CurrentPageName)
                        {
                            IsPresented = false;
                            return;
                        }
                        
                        await SystemUtilities.AnimateAsync(s as ContentView);
                        // The navigation command runs on the main thread, with the tapped item as
                        // its parameter, once the tap animation has finished.
                        await Task.Run(() => MainThread.BeginInvokeOnMainThread(() => _mainLayoutViewModel.NavigateToMenuItem.Execute(item)));
                    };
                    sideMenuItemView.GestureRecognizers.Add(tapGestureRecognizer);
                    // The bound property is chosen once, when the view is built. A selected item
                    // follows MenuItemSelectedBackground and any other item follows
                    // BrowserSplashBackground, so a change in selection shows only after the menu
                    // is rebuilt.
                    var backgroundColorBinding = new Binding(item.IsSelected
                        ? nameof(_mainLayoutViewModel.MenuItemSelectedBackground)
                        : nameof(_mainLayoutViewModel.BrowserSplashBackground))
                    {
                        Source = _mainLayoutViewModel
                    };
                    sideMenuItemView.SetBinding(BackgroundColorProperty, backgroundColorBinding);
                    menuItemsList.Children.Add(sideMenuItemView);
                    break;
                }
                case SideMenuItemType.MenuSectionTitle:
                {
                    MenuSectionTitleView menuSectionTitleView = new()
                    {
                        SectionTitle = item.Title
                    };
                    menuItemsList.Children.Add(menuSectionTitleView);
                    break;
                }
                case SideMenuItemType.MenuSectionSeparator:
                {
                    MenuSectionSeparatorView sectionSeparatorView = new();
                    menuItemsList.Children.Add(sectionSeparatorView);
                    break;
                }
            }
        }

        MainThread.BeginInvokeOnMainThread(() => _sidebarNavigationPage.slMenuItems.Children.Add(menuItemsList));
    }

    private void CloseMenuClicked(object sender, EventArgs e)
    {
        IsPresented = false;
    }

    /// <summary>
    /// Closes the flyout, clears ManageableAppItems on a worker thread, then queues the opening of
    /// a new AppsManagingPage on the main thread. IsLoading is reset when the worker task ends, not
    /// when the page has opened.
    /// </summary>
    private async void ManageAppsClicked(object sender, EventArgs e)
    {
        IsPresented = false;

        try
        {
            _mainLayoutViewModel.IsLoading = true;

            await Task.Run(() =>
            {
                _mainLayoutViewModel.ManageableAppItems.Clear();

                MainThread.BeginInvokeOnMainThread(async () => { await _mainPageNavigation.OpenPageAsync(new AppsManagingPage(_mainLayoutViewModel, _mainPageNavigation)); });
            });

            _mainLayoutViewModel.IsLoading = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occured when try open modal popup inside maui page", nameof(ManageAppsClicked));
        }
    }

    /// <summary>
    /// Called after every size allocation. It only sets the status bar color to
    /// BrowserNavBarBackground, through the page's dispatcher.
    /// </summary>
    private void UpdatePageTopMargin()
    {
        Dispatcher.Dispatch(() =>
        {
            StatusBar.SetColor(_mainLayoutViewModel.BrowserNavBarBackground);
        });
    }

    private void Vm_ToggleSidebar(bool isPresented)
    {
        IsPresented = !IsPresented;
    }
}
