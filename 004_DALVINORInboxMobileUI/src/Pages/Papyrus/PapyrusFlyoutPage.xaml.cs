/*
 * Hosts a flyout page that uses a generated sidebar as its menu and asks the Papyrus service for
 * the detail page. Each time the page appears it registers for the open-side-menu message and
 * rebuilds the sidebar menu from the view model's item list on a background task. Only the first
 * appearance also refreshes the unread notification count. Menu taps go back to the view model's
 * NavigateToMenuItem command on the main thread. The web-navigation helpers cancel navigations,
 * open external links modally, or close the current page and send a route message for known app
 * routes.
 */
#nullable disable
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Extensions;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.Common;
using DALVINOR.Inbox.Mobile.UI.Pages.RES;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using InboxAuthorizationService = DALVINOR.Inbox.Mobile.Infrastructure.IAuthorizationService;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using ILogger = DALVINOR.Inbox.Mobile.Infrastructure.Logger.ILogger;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using System.Security.Claims;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using static Microsoft.Maui.ApplicationModel.Permissions;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Extensions.Primitives;
using static Microsoft.Maui.Controls.VisualElement;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Papyrus
{
    public class PapyrusFlyoutPage : Microsoft.Maui.Controls.FlyoutPage
    {
        private readonly MainLayoutViewModel _viewModel;
        /// <summary>
        /// Stays null when the injected user account service is null, so any use of it must allow
        /// for that.
        /// </summary>
        private readonly WebViewHelpers _webViewHelpers;
        private readonly IUserAccountService _userAccountService;
        private readonly InboxAuthorizationService _authService;
        private readonly IInternetStateProvider _internetState;
        private readonly WebsiteExternalLinksViewModel _websiteExternalLinksViewModel;

        private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;

        private readonly IMainPageNavigationWrapper _mainPageNavigation;
        private readonly ILogger _logger;
        private readonly IWebViewNavigationService _webViewNavigationService;
        private readonly RESCredsViewModel _resCredsViewModel;
        private readonly IPopupWrapper _popupWrapper;
        private readonly IPapyrusService _papyrusService;

        private readonly SidebarNavigationPage _sidebarPage;

        private bool _isLoggedIn;
        private bool _needsToLogin;
        private int _waitLoadingMilliseconds;
        private const string DOWNLOAD_HOST = "https://sentinel.org/download/";
        private const string BASE64_LINK_ATTRIBUTE = "data:video/mpeg;base64,";
        private const string SILENT_TOKEN_REFRESH = "silent-renew.html";
        private const string COMMUTE_CLIENT_ID = "commute.client.example";
        /// <summary>
        /// Set on the first OnAppearing, so later appearances only close the flyout and skip the
        /// unread-count refresh.
        /// </summary>
        private bool _isAlreadyAppeared = false;
        private const int OFFLINE_ALERT_HEIGHT = 56;
        private double _webViewMarginTop = 0;

        private readonly ICookieManagerService _cookieManagerService;
        private readonly IPreferencesService _preferencesService;

        private bool _needsToComeBackFromExternalLinks = false;
        private bool _isStateHasChangedMessageSentFromHere = false;
        /// <summary>
        /// Remembers the URL currently being handled, so repeated navigating events for the same
        /// URL are ignored.
        /// </summary>
        private string _lastNavigatingUrl = string.Empty;
        private string _backMAUINavigationRoute = string.Empty;
        private MAUIConfirmationPopupRESPasswordSetup _popup;
        public PapyrusFlyoutPage(MainLayoutViewModel viewModel, ILogger logger, IUserAccountService userAccountService, InboxAuthorizationService authorizationService, IInternetStateProvider internetState, WebsiteExternalLinksViewModel websiteExternalLinksViewModel, IWebsiteExternalLinksPagesFactory pagesFactory, IMainPageNavigationWrapper mainPageNavigation, IWebViewNavigationService webViewNavigationService, RESCredsViewModel resCredsViewModel, IPopupWrapper popupWrapper, IPapyrusService papyrusService, ICookieManagerService cookieManagerService, IPreferencesService preferencesService)
        {
            // Popover makes the flyout slide over the detail page instead of sitting beside it.
            FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;

            _viewModel = viewModel;
            BindingContext = _viewModel;
            _internetState = internetState;
            _websiteExternalLinksViewModel = websiteExternalLinksViewModel;

            _logger = logger;
            _userAccountService = userAccountService;
            _authService = authorizationService;

            _pagesFactory = pagesFactory;
            _mainPageNavigation = mainPageNavigation;
            _webViewNavigationService = webViewNavigationService;

            _resCredsViewModel = resCredsViewModel;
            _popupWrapper = popupWrapper;
            _papyrusService = papyrusService;
            _cookieManagerService = cookieManagerService;

            // The helpers are built only when an account service is available; otherwise the field
            // keeps its default null.
            if (_userAccountService is not null)
            {
                _webViewHelpers = new WebViewHelpers(userAccountService, viewModel,_cookieManagerService,preferencesService);
            }

            _sidebarPage = new SidebarNavigationPage();
            // This is an iOS-only platform setting, so other platforms ignore the shadow request.
            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.FlyoutPage.SetApplyShadow(On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true);
            Flyout = _sidebarPage;
            // The page passes itself to the service, which supplies the detail content shown
            // beside the sidebar.
            Detail = _papyrusService.GetMainPapyrusPage(this);

            // These handlers are attached once here and are never detached, so they live as long
            // as the page.
            _sidebarPage.ImgBtnEdit.Clicked += ManageAppsClicked;
            _sidebarPage.ImgBtnClose.Clicked += CloseMenuClicked;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Android resizes the window for the soft keyboard while this page is visible;
            // OnDisappearing switches it back to Pan.
            Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
                  .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type, so this call relies on OnDisappearing unregistering before the next
            // appearance.
            SubscribeToMessages();

            // This is fire-and-forget on the thread pool, so its exceptions are not observed. The
            // menu is rebuilt on every appearance, not only the first.
            _ = Task.Run(PopulateSideMenuAsync);

            // On later appearances the flyout is closed, and the method returns before the
            // unread-count refresh.
            if (_isAlreadyAppeared)
            {
                IsPresented = false;
                return;
            }
            _isAlreadyAppeared = true;

            _ = Task.Run(_viewModel.UpdateUnreadNotificationsCountFromRemoteTableAsync);
        }

        
        /// <summary>
        /// Flips the current state and ignores the argument, so passing true can still close the
        /// flyout.
        /// </summary>
        private void Vm_ToggleSidebar(bool isPresented)
        {
            IsPresented = !IsPresented;
        }

        private void SubscribeToMessages()
        {
            // The handler runs on the thread that sends the message and opens the flyout.
            WeakReferenceMessenger.Default.Register<OpenPapyrusSideMenuMessage>(this, (r, m) =>
            {
                IsPresented = true;
            });
        }

        private async Task PopulateSideMenuAsync()
        {
            // Clearing is posted to the main thread before the new list is posted at the end, and
            // the two posts run in that order, so the old items are removed before the new list is
            // added.
            if (_sidebarPage.slMenuItems.Children.Any())
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _sidebarPage.slMenuItems.Children.Clear();
                });
            }

            // The whole menu is built off the UI thread into one detached layout and then attached
            // as a single child.
            StackLayout menuItemsList = new StackLayout();
            foreach (var item in _viewModel.SidebarInWebViewItems)
            {
                switch (item.ItemType)
                {
                    case SideMenuItemType.MenuItem:
                        SideMenuItemView menuItem = new SideMenuItemView() { NavMenuItem = item };
                        TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                        tapGesture.Tapped += async (s, e) =>
                        {
                            // Tapping the entry for the page already shown only closes the flyout.
                            if (item.Title == _viewModel.CurrentPageName)
                            {
                                IsPresented = false;
                                return;
                            }

                            ContentView tappedView = s as ContentView;
                            // The tap animation plays only when offline navigation to this item is
                            // not blocked, but the navigation command below executes either way.
                            if (!WebViewHelpers.IsOffLineNavigationDisabled(item.Title, item.Route, _viewModel.IsInternetAvailable, _pagesFactory))
                            {
                                await SystemUtilities.AnimateAsync(tappedView);
                            }

                            // The await covers only posting to the main thread, not running the
                            // command, so the handler can finish before navigation starts.
                            await Task.Run(() =>
                            {
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    _viewModel.NavigateToMenuItem.Execute(item);
                                });
                            });
                        };
                        menuItem.GestureRecognizers.Add(tapGesture);
                        // The colour binding is chosen from IsSelected once, at build time, so a
                        // selection change shows only after the menu is rebuilt. Setting Source
                        // makes the path resolve against the view model rather than the item
                        // view's BindingContext.
                        Microsoft.Maui.Controls.Binding backgroundColorBinding = item.IsSelected ? new Microsoft.Maui.Controls.Binding("MenuItemSelectedBackground") : new Microsoft.Maui.Controls.Binding("BrowserSplashBackground");
                        backgroundColorBinding.Source = _viewModel;
                        menuItem.SetBinding(BackgroundColorProperty, backgroundColorBinding);
                        menuItemsList.Children.Add(menuItem);
                        break;

                    case SideMenuItemType.MenuSectionTitle:
                        MenuSectionTitleView sectionTitle = new MenuSectionTitleView() { SectionTitle = item.Title };
                        menuItemsList.Children.Add(sectionTitle);
                        break;

                    // Item types other than these three cases are skipped and add nothing to the
                    // menu.
                    case SideMenuItemType.MenuSectionSeparator:
                        MenuSectionSeparatorView separator = new MenuSectionSeparatorView();
                        menuItemsList.Children.Add(separator);
                        break;
                }
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                _sidebarPage.slMenuItems.Children.Add(menuItemsList);
            });
        }

        protected override void OnDisappearing()
        {
            Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
                   .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            // This removes the registration made in OnAppearing so the next appearance can
            // register again without throwing.
            WeakReferenceMessenger.Default.Unregister<OpenPapyrusSideMenuMessage>(this);

            base.OnDisappearing();
        }


        private async Task CheckNeedAndHandleTypeOneBrowserNavigation(Microsoft.Maui.Controls.WebNavigatingEventArgs e)
        {
            // A URL that maps to "Login" is treated as having no app name, so login pages never
            // take the hand-off path.
            string navigatingAppName = ApplicationRoutes.GetNameByRoute(e.Url);
            navigatingAppName = navigatingAppName == "Login" ? string.Empty : navigatingAppName;
            // The hand-off runs only for a new URL. On success the stored URL is cleared so the
            // same URL can be handled later; if closing throws, it stays set and that URL is
            // ignored afterwards.
            if (IsNeededToOpenTypeOneBrowser(e, navigatingAppName) && _lastNavigatingUrl != e.Url)
            {
                _lastNavigatingUrl = e.Url;
                try
                {
                    // The current page is closed first. Then the URL and app name are broadcast as
                    // a NavigationRouteMessage for whichever recipient handles routing.
                    await _mainPageNavigation.ClosePageAsync(true);
                    WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails() { Route = e.Url, Title = navigatingAppName }));
                    _lastNavigatingUrl = string.Empty;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error occured when closing modal popup inside maui page", "CheckNeedAndHandleTypeOneBrowserNavigation");
                }
            }
        }

        private async Task HandleExternalLinksUrl(Microsoft.Maui.Controls.WebNavigatingEventArgs e)
        {
            // The web view navigation is cancelled on every call, including duplicates that open
            // nothing.
            PreventNavigation(e);

            if (_lastNavigatingUrl != e.Url)
            {
                _lastNavigatingUrl = e.Url;
                // The stored URL is not reset here, so the same external URL will not open a
                // second modal until another path overwrites it.
                _needsToComeBackFromExternalLinks = true;
                try
                {
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushModalAsync(_pagesFactory.ConstructPage<ExternalLinksPage>(e.Url));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error occured when try open modal popup inside maui page", "HandleExternalLinksUrl");
                }
            }
        }

        private bool IsNeededToOpenTypeOneBrowser(Microsoft.Maui.Controls.WebNavigatingEventArgs e, string navigatingAppName)
        {
            // Every "login" substring is removed before the known-route check; for example,
            // "/app/login" becomes "/app/". The type-one check below still uses the original URL,
            // and all three conditions must hold.
            var changedUrl = e.Url;
            if (changedUrl.Contains("login"))
            {
                changedUrl = changedUrl.Replace("login", string.Empty);
            }
            return
             !string.IsNullOrEmpty(navigatingAppName) &&
             ApplicationRoutes.IsKnownRoute(changedUrl) &&
             _viewModel.IsAppFromTypeOneBrowser(e.Url);
        }

        public void OnPhoneClick(string phoneNumber)
        {
            // When the device has no dialer, the call silently does nothing.
            if (PhoneDialer.IsSupported)
            {
                PhoneDialer.Open(phoneNumber);
            }
        }

        private bool CheckIfLoginPageURL(string url)
        {
            if (WebViewHelpers.IsURLLoginPage(url))
            {
                return true;
            }

            return false;
        }

        private void CloseMenuClicked(object sender, System.EventArgs e)
        {
            IsPresented = false;
        }



        /// <summary>
        /// As an async void event handler it must catch its own exceptions. Exceptions thrown
        /// inside the main-thread lambda are not caught by this try, because that lambda runs after
        /// the post returns.
        /// </summary>
        private async void ManageAppsClicked(object sender, System.EventArgs e)
        {
            IsPresented = false;
            try
            {
                _viewModel.IsLoading = true;
                await Task.Run(() =>
                {
                    // Clearing the collection from a thread-pool thread happens before the page
                    // that lists these items is opened.
                    _viewModel.ManageableAppItems.Clear();
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await _mainPageNavigation.OpenPageAsync(new AppsManagingPage(_viewModel, _mainPageNavigation));
                    });
                });
                // IsLoading is reset once the page-opening work has been posted, which can be
                // before the page is actually shown.
                _viewModel.IsLoading = false;
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, $"Error occured when try open modal popup inside maui page", "ManageAppsClicked");
            }
        }

        private void ButtonMenuClicked(object sender, System.EventArgs e)
        {
            IsPresented = true;
        }

        private void PreventNavigation(Microsoft.Maui.Controls.WebNavigatingEventArgs e)
        {
            // The spinner is switched off here because a cancelled navigation never finishes
            // loading to switch it off itself.
            _viewModel.IsLoading = false;

            e.Cancel = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Every size change re-applies the page's top styling.
            UpdatePageTopMargin();
        }

        private void UpdatePageTopMargin()
        {
            // The status bar colour is set through the dispatcher so it runs on the UI thread,
            // using the view model's navigation bar background.
            Dispatcher.Dispatch(() =>
            {
                StatusBar.SetColor(_viewModel.BrowserNavBarBackground);
            });
        }
    }
}
