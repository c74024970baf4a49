/*
 * Shows the feedback view as a flyout page with a sidebar menu. The constructor binds the feedback
 * view model to the page and the layout view model to the sidebar and navigation bar, then wires
 * the menu, manage-apps and close handlers. Each time the page appears it registers for
 * back-button messages, awaits the view model's initialization with its loading flag raised, then
 * rebuilds the sidebar items off the UI thread. Disappearing unregisters that handler and clears
 * the popup service's page name. Back presses, and back taps while offline, send a navigation
 * message routing to the dashboard.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups.AppStatusIndicator;
using DALVINOR.Inbox.Mobile.UI.Converters;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.Common;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Layouts;
using Mopups.Services;
using Mopups.Pages;
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Feedback;

public partial class FeedbackPage : FlyoutPage
{
    private readonly SidebarNavigationPage _sidebarPage;
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly FeedbackViewModel _viewModel;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly ILogger _logger;
    private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;
    private INativePopupService _popupService;

    public FeedbackPage(
        MainLayoutViewModel mainLayoutViewModel,
        FeedbackViewModel feedbackViewModel,
        IMainPageNavigationWrapper mainPageNavigation,
        ILogger logger,
        IServiceProvider serviceProvider)
    {
        InitializeComponent();

        _mainLayoutViewModel = mainLayoutViewModel;
        _viewModel = feedbackViewModel;
        // The page's own bindings resolve against the feedback view model, while the sidebar and
        // navigation bar bind to the layout view model.
        BindingContext = _viewModel;
        _mainPageNavigation = mainPageNavigation;
        _logger = logger;

        _sidebarPage = new SidebarNavigationPage
        {
            BindingContext = _mainLayoutViewModel
        };
        Flyout = _sidebarPage;

        // GetService returns null when no INativePopupService is registered; the navigation bar
        // then gets no popup service and no page name is set.
        _popupService = serviceProvider.GetService<INativePopupService>();

        if (_popupService != null)
        {
            _popupService.CurrentPage = "FeedbackPage";
            ControlMainNavigationBar.PopupService = _popupService;
        }

        ControlMainNavigationBar.BindingContext = _mainLayoutViewModel;
        // Wraps MenuButtonClicked as an EventCallback with this page as receiver, so the
        // navigation bar can toggle the flyout.
        ControlMainNavigationBar.OnMenuButtonClicked = EventCallback.Factory.Create(this, MenuButtonClicked);

        // Sidebar flyout events
        _sidebarPage.ImgBtnEdit.Clicked += ManageAppsClicked;
        _sidebarPage.ImgBtnClose.Clicked += CloseMenuClicked;
    }

    // Page Lifecycle

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Registration happens on every appearing and is paired with the Unregister in
        // OnDisappearing, because WeakReferenceMessenger throws if the same recipient registers
        // twice for one message type.
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, (_,m) =>
        {
            HandleBackButtonPressed();
        });

        _viewModel.IsLoading = true;
        await _viewModel.InitializeAsync();
        // Sidebar population starts only after initialization finishes and is not awaited, so
        // OnAppearing returns while the menu is still being built.
        _viewModel.IsLoading = false;

        // We do this in a background thread to not freeze the UI
        _ = Task.Run(PopulateSideMenuAsync);
    }

    protected override void OnDisappearing()
    {
        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        // Empties the page name that the constructor set on the popup service.
        _popupService.CurrentPage = string.Empty;
        base.OnDisappearing();
    }

    // SidebarWebsiteNavigation
    private void CloseMenuClicked(object sender, EventArgs e)
    {
        IsPresented = false;
    }

    /// <summary>
    /// Closes the flyout first, then clears the manageable app list off the UI thread and posts the
    /// opening of AppsManagingPage to the main thread. BeginInvokeOnMainThread only queues that
    /// work, so IsLoading is reset before the navigation has necessarily completed.
    /// </summary>
    private async void ManageAppsClicked(object? sender, EventArgs e)
    {
        IsPresented = false;
        try
        {
            _mainLayoutViewModel.IsLoading = true;
            // We do this in a background thread to not freeze the UI
            await Task.Run(() =>
            {
                _mainLayoutViewModel.ManageableAppItems.Clear();

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _mainPageNavigation.OpenPageAsync(new AppsManagingPage(
                        _mainLayoutViewModel,
                        _mainPageNavigation));
                });
            });
            _mainLayoutViewModel.IsLoading = false;
        }
        catch (Exception ex)
        {
            // Logs the exception message tagged with this handler's name.
            _logger.LogError(ex, ex.Message, nameof(ManageAppsClicked));
        }
    }

    /// <summary>
    /// This runs off the UI thread. Only the clearing of old items and the final attach of the
    /// finished list are marshalled to the main thread.
    /// </summary>
    private async Task PopulateSideMenuAsync()
    {
        // Better performance to clean up and populate later
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // Clearing visible children must run on the main thread and is awaited, so old items
            // are gone before the new list is attached.
            if (_sidebarPage.slMenuItems.Children.Any())
                _sidebarPage.slMenuItems.Children.Clear();
        });

        // The new list is not yet in the visual tree, so children can be added to it off the main
        // thread and attached in one step at the end.
        var menuItemsList = new StackLayout { IgnoreSafeArea = true };

        foreach (var item in _mainLayoutViewModel.SidebarInWebViewItems)
        {
            // Item types other than these three are skipped without adding a view.
            switch (item.ItemType)
            {
                case SideMenuItemType.MenuItem:
                    var newItem = new SideMenuItemView { NavMenuItem = item };
                    var gestureRecognizer = new TapGestureRecognizer();
                    // Each nav item opens its own route, as the side menus of the other pages do.
                    gestureRecognizer.Tapped += async (sender, e) =>
                    {
                        // The lambda captures this iteration's item, because each foreach pass
                        // gets a fresh variable, so every tap navigates to its own entry.
                        _mainLayoutViewModel.NavigateToMenuItem.Execute(item);
                    };
                    newItem.GestureRecognizers.Add(gestureRecognizer);
                    // IsSelected is read once while building, so a selected item stays bound to
                    // MenuItemSelectedBackground and others to BrowserSplashBackground until the
                    // menu is rebuilt on the next appearing.
                    newItem.SetBinding(BackgroundColorProperty,
                        item.IsSelected ?
                            new Binding(
                                path: "MenuItemSelectedBackground",
                                source: _mainLayoutViewModel) :
                            new Binding(
                                path: "BrowserSplashBackground",
                                source: _mainLayoutViewModel));
                    menuItemsList.Children.Add(newItem);
                    break;
                case SideMenuItemType.MenuSectionTitle:
                    var section = new MenuSectionTitleView { SectionTitle = item.Title };
                    menuItemsList.Children.Add(section);
                    break;
                case SideMenuItemType.MenuSectionSeparator:
                    var separator = new MenuSectionSeparatorView();
                    menuItemsList.Children.Add(separator);
                    break;
            }
        }
        // Posts the attach without waiting, so the populate task completes before the menu is
        // shown.
        MainThread.BeginInvokeOnMainThread(() => _sidebarPage.slMenuItems.Children.Add(menuItemsList));
    }

    // HtmlMenu Navigation

    private void MenuButtonClicked()
    {
        // Toggles the flyout open or closed on each press.
        IsPresented = !IsPresented;
    }

    // Legacy Inbox Views

    private async void Button_Clicked(object sender, EventArgs e)
    {
        // Invalidates the stored feedback route before handing the FEEDBACK route to the system
        // launcher.
        _mainLayoutViewModel.InvalidateFeedbackRoute();
        await Launcher.OpenAsync(Constants.ApplicationRoutes.FEEDBACK);
    }

    // Status Bar Configuration
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Runs on every size allocation, such as a rotation, so the status bar colour is reapplied
        // after each layout change.
        UpdatePageTopMargin();
    }

    private void UpdatePageTopMargin()
    {
        // Queued on the page's dispatcher so the status bar is set on the UI thread.
        this.Dispatcher.Dispatch(() =>
        {
            StatusBar.SetColor(_mainLayoutViewModel.BrowserNavBarBackground);
        });
    }

    private void HandleBackButtonPressed()
    {
        // Navigation itself is done by whichever handler receives NavigationRouteMessage; this
        // only supplies the dashboard route and title.
        WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
        {
            Route = "/dashboard",
            Title = "Dashboard"
        }));
    }

    public async void GoBackClicked(object sender, EventArgs e)
    {
        // When online, the modal is popped from the main page; otherwise navigation goes through
        // the dashboard message.
        if (_viewModel.isOnline())
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            HandleBackButtonPressed();
        }
    }

    public async void GoLegendClicked(object sender, EventArgs e)
    {
        // The legend popup receives the layout view model and the feedback view model's popup
        // wrapper, and is pushed with animation.
        var statusLegend = new StatusIndicatorsLegendPopup(_mainLayoutViewModel, _viewModel.PopupWrapper);
        await MopupService.Instance.PushAsync(statusLegend, true);
    }
}
