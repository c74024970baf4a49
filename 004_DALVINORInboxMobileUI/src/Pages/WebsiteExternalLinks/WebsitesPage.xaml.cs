/*
 * Hosts a web app inside a flyout page, with a web view for the content and a sidebar built from
 * the view model's menu items. On every appearance the page registers its messenger handlers,
 * fetches the access token and then sets the web view's source and margins, and it rebuilds the
 * side menu on a background task. Messages from other parts of the app push a new token, theme or
 * font size into the loaded page as JavaScript, show or hide the splash and flyout, and pass the
 * Android back button to the navigation service. The app entry matched to the current page name in
 * the constructor decides the nav bar layout, the chevrons, whether the URL carries a token, and
 * which settings are forwarded.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.RES;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using VisualElement = Microsoft.Maui.Controls.VisualElement;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public partial class WebsitesPage : FlyoutPage
{
    /// <summary>
    /// Loaded by OnInitialized, and checked for host fragments there to choose the nav bar layout.
    /// </summary>
    private readonly string _routeUrl;
    private readonly MainLayoutViewModel _viewModel;
    private readonly WebViewHelpers _webViewHelpers;
    private readonly IUserAccountService _userAccountService;
    private readonly IAuthorizationService _authService;
    private readonly WebsiteExternalLinksViewModel _websiteExternalLinksViewModel;
    private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly ILogger _logger;
    private readonly IWebViewNavigationService _webViewNavigationService;
    private readonly RESCredsViewModel _resCredentialsViewModel;
    private readonly IPopupWrapper _popupWrapper;
    private readonly IPreferencesService _preferencesService;
    private readonly INativePopupService _nativePopupService;
    private readonly IFileSaverService _fileSaverService;
    private readonly SabreCredsViewModel _sabreCredentialsViewModel;

    /// <summary>
    /// Filled by SetAccessTokenAsync before each load; they are set to empty when there is no token
    /// info, and they keep their previous values (null at first) when the lookup throws.
    /// </summary>
    private string _accessToken;
    private string _expiresAt;
    private bool _isLoggedIn;
    private bool _isLoggedInTrip;
    private bool _needsToLogin;
    private int _waitLoadingMilliseconds;
    private string _previousUrl = string.Empty;
    private string _lastNavigatingUrl = string.Empty;
    /// <summary>
    /// The Elapsed handler is attached only on the first appearance and turns the timer off on its
    /// first tick.
    /// </summary>
    private readonly System.Timers.Timer _timer = new System.Timers.Timer();

    private const string DOWNLOAD_HOST = "https://sentinel.org/download/";
    private const string BASE64_LINK_ATTRIBUTE = "data:video/mpeg;base64,";
    private const string SILENT_TOKEN_REFRESH = "silent-renew.html";
    private const string COMMUTE_CLIENT_ID = "commute.crewunion.example";
    /// <summary>
    /// Separates the first OnAppearing from later ones, so the timer handler and the unread-count
    /// refresh run once per page instance.
    /// </summary>
    private bool _isAlreadyAppeared;
    private string _backMauiNavigationRoute = string.Empty;
    private bool _needsToComeBackFromExternalLinks = false;
    /// <summary>
    /// While set, the next StateHasChangedMessage is ignored and the flag is cleared, so only that
    /// one message is skipped.
    /// </summary>
    private bool _isStateHasChangedMessageSentFromHere = false;
    private MAUIConfirmationPopupRESPasswordSetup _popup;
    private bool _launchedGoogleAuth = false;
    /// <summary>
    /// Stays null when neither application list has an entry with the current page name; in that
    /// case the route URL is loaded as given and no per-app layout or settings apply.
    /// </summary>
    private readonly UserApplicationsDtoV2 _currentApp;

    public WebsitesPage(string routeUrl,
        MainLayoutViewModel viewModel,
        ILogger logger,
        IUserAccountService userAccountService,
        IAuthorizationService authorizationService,
        WebsiteExternalLinksViewModel websiteExternalLinksViewModel,
        IWebsiteExternalLinksPagesFactory pagesFactory,
        IMainPageNavigationWrapper mainPageNavigation,
        IWebViewNavigationService webViewNavigationService,
        RESCredsViewModel resCredentialsViewModel,
        IPopupWrapper popupWrapper,
        ICookieManagerService cookieManagerService,
        IPreferencesService preferencesService,
        INativePopupService nativePopupService,
        SabreCredsViewModel sabreCredentialsViewModel,
        IFileSaverService fileSaverService)
    {
        // Has to run first, because the named XAML elements such as SidebarPage are created here
        // and used below.
        InitializeComponent();

        _routeUrl = routeUrl;
        _viewModel = viewModel;
        BindingContext = _viewModel;
        _websiteExternalLinksViewModel = websiteExternalLinksViewModel;
        _logger = logger;
        _userAccountService = userAccountService;
        _authService = authorizationService;
        _pagesFactory = pagesFactory;
        _mainPageNavigation = mainPageNavigation;
        _webViewNavigationService = webViewNavigationService;
        _resCredentialsViewModel = resCredentialsViewModel;
        _popupWrapper = popupWrapper;
        _preferencesService = preferencesService;
        _nativePopupService = nativePopupService;
        _sabreCredentialsViewModel = sabreCredentialsViewModel;
        _fileSaverService = fileSaverService;

        // Without an account service the helper is never built and the field stays null.
        if (_userAccountService is not null)
            _webViewHelpers = new WebViewHelpers(userAccountService, viewModel, cookieManagerService, _preferencesService);

        // The first match by name in the user applications wins; the report and debrief list is
        // searched only when that finds nothing.
        _currentApp = MainLayoutViewModel.UserApplications.FirstOrDefault(x => x.Name == _viewModel.CurrentPageName);
        if (_currentApp is null)
        {
            _currentApp = ReportsAndDebriefsViewModel.ReportDebriefApplications.FirstOrDefault(x => x.Name == _viewModel.CurrentPageName);
        }

        SidebarPage.BindingContext = _viewModel;
        // These handlers are attached in the constructor, so they are added once per page and not
        // again on each appearance.
        SidebarPage.ImgBtnEdit.Clicked += ManageAppsClicked;
        SidebarPage.ImgBtnClose.Clicked += CloseMenuClicked;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Sets the Android window to resize when the soft keyboard opens, so the keyboard does not
        // cover the web content.
        _ = Microsoft.Maui.Controls.Application.Current.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        // Safe to repeat on every appearance, because each registration is skipped when this page
        // is already registered for that message type.
        SubscribeToMessages();

        if (_isAlreadyAppeared)
        {
            // On a return visit the behaviors on the chevrons and the download button are cleared
            // before the page is set up again.
            ChevronLeft.Behaviors.Clear();
            ChevronRight.Behaviors.Clear();
            DownloadButton.Behaviors.Clear();

            WvWebApp.IsVisible = true;
            SlSplash.IsVisible = false;

            // Closes the flyout menu so the page reopens showing the web content.
            IsPresented = false;

            // Awaited before the chevron colors are updated, because it fetches the token again
            // and resets the web view's source to the route URL.
            await InitializePageAsync();
            UpdateBackForwardArrowsColor();
            _ = Task.Run(PopulateSideMenuAsync);
        }
        else
        {
            await InitializePageAsync();
            UpdateBackForwardArrowsColor();

            _isAlreadyAppeared = true;
            // Attached only here, so returning to the page never adds a second Elapsed handler.
            _timer.Elapsed += OnTimedEvent;
            _ = Task.Run(_viewModel.UpdateUnreadNotificationsCountFromRemoteTableAsync);
            _ = Task.Run(PopulateSideMenuAsync);
        }
    }

    private void SubscribeToMessages()
    {
        if (!WeakReferenceMessenger.Default.IsRegistered<AccessTokenUpdatedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<AccessTokenUpdatedMessage>(this, (r, m) =>
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Runs on the main thread because the token message can arrive on any thread
                    // and the web view may only be touched from the UI thread.
                    _ = WvWebApp.EvaluateJavaScriptAsync(WebViewHelpers.GenerateScriptToSetSessionStorage(m.AccessToken, m.ExpiresAt));
                });
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<CloseNavSideMenuMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<CloseNavSideMenuMessage>(this, (r, m) =>
            {
                // A true flag closes the flyout and a false flag opens it.
                IsPresented = !m.CloseNavSideMenu;
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<BioSplashVisibilityMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<BioSplashVisibilityMessage>(this, (r, m) =>
            {
                // The splash is shown while the data is hidden, and hidden once the data becomes
                // visible.
                SlSplash.IsVisible = !m.IsDataVisible;
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<MAUIPageBackButtonPressedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, async (_, m) =>
            {
                // Set before the call so the view model knows the back navigation came from the
                // hardware button.
                _viewModel.IsAndroidBackButtonPressed = true;
                await _webViewNavigationService.BtnBackClickHandlerAsync(WvWebApp, ChevronLeft, ChevronRight);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (r, m) =>
            {
                if (_isStateHasChangedMessageSentFromHere)
                {
                    _isStateHasChangedMessageSentFromHere = false;
                    return;
                }

                UpdatePageTopMargin();
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExternalLinksPageClosedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExternalLinksPageClosedMessage>(this, (r, m) =>
            {
                _lastNavigatingUrl = string.Empty;
                UpdatePageTopMargin();
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<UserConfigurationUpdatedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<UserConfigurationUpdatedMessage>(this, (r, m) =>
            {
                // Sends only the settings the app listens to and passes null for the other one.
                // For example, an app that listens to the theme only gets (IsDark, null), and an
                // app that listens to neither gets no script.
                if (_currentApp is not null)
                {
                    if (_currentApp.ListensTheme && _currentApp.ListensFontSize)
                        _ = WvWebApp.EvaluateJavaScriptAsync(WebViewHelpers.GenerateScriptToSetWindowProperties(
                            _viewModel.UserApplicationConfiguration.IsDark,
                            _viewModel.UserApplicationConfiguration.FontSize));
                    else if (_currentApp.ListensTheme)
                        _ = WvWebApp.EvaluateJavaScriptAsync(WebViewHelpers.GenerateScriptToSetWindowProperties(_viewModel.UserApplicationConfiguration.IsDark, null));
                    else if (_currentApp.ListensFontSize)
                        _ = WvWebApp.EvaluateJavaScriptAsync(WebViewHelpers.GenerateScriptToSetWindowProperties(null, _viewModel.UserApplicationConfiguration.FontSize));
                }
            });
        }
    }

    /// <summary>
    /// Only adds script text to the builder, and the caller has to run it. A stored password is set
    /// directly. If none is stored but the account has a DecsPassword, that password is validated
    /// and the storage is read again, and nothing is added if it is still empty. With no account or
    /// no DecsPassword, a script that clears local storage is added.
    /// </summary>
    private async Task SetEncryptedSabrePasswordToWebLocalStorage(StringBuilder jsScriptBuilder)
    {
        //preset the encrypted decs password
        var sabrePassword = await SecureStorage.Default.GetAsync("sabre-pass");
        // if we already have it, just set it via javascript
        if (!string.IsNullOrEmpty(sabrePassword))
        {
            var sabrePassScript = WebViewHelpers.GenerateScriptToSetSABREPassToWindowProperties(sabrePassword);
            StringUtilities.AppendScriptWrappedInTryCatch(jsScriptBuilder, sabrePassScript);
        }
        else
        {
            // try to re-generate it 
            var userAccount = await _userAccountService.GetUserAccountAsync();

            if (userAccount is not null && !string.IsNullOrEmpty(userAccount.DecsPassword))
            {
                await _sabreCredentialsViewModel.ValidateSabreDecsPasswordByInboxAPIAsync(userAccount.DecsPassword, userAccount);
                // Read again after validation, because the validation call is what is expected to
                // store the password under the same key.
                var sabrePass = await SecureStorage.Default.GetAsync("sabre-pass");
                if (!string.IsNullOrEmpty(sabrePass))
                {
                    var sabrePassScript = WebViewHelpers.GenerateScriptToSetSABREPassToWindowProperties(sabrePass);
                    StringUtilities.AppendScriptWrappedInTryCatch(jsScriptBuilder, sabrePassScript);
                }
            }
            else
            {
                _logger.LogInformation("No encrypted sabre password in secure storage", nameof(SetEncryptedSabrePasswordToWebLocalStorage));
                var clearLocalStorageScript = WebViewHelpers.GenerateScriptToClearLocalStorage();
                StringUtilities.AppendScriptWrappedInTryCatch(jsScriptBuilder, clearLocalStorageScript);
            }
        }
    }

    /// <summary>
    /// Runs on a thread pool task. The clear and the add are both posted to the main thread in that
    /// order, so the old items are removed before the new list is attached.
    /// </summary>
    private async Task PopulateSideMenuAsync()
    {
        if (SidebarPage.slMenuItems.Children.Any())
        {
            MainThread.BeginInvokeOnMainThread(() => SidebarPage.slMenuItems.Children.Clear());
        }

        var menuItemsList = new StackLayout
        {
            IgnoreSafeArea = true
        };

        foreach (var item in _viewModel.SidebarInWebViewItems)
        {
            switch (item.ItemType)
            {
                case SideMenuItemType.MenuItem:
                    var sideMenuItemView = new SideMenuItemView
                    {
                        NavMenuItem = item,
                    };
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    // After the view model handles the click, the page is reloaded with a
                    // cache-busting query when the current URL ends in "/" and the item's route
                    // contains "hub". For example, a current URL ending in "/" and a hub route
                    // give a fresh load rather than a cached page.
                    tapGestureRecognizer.Tapped += async (sender, e) =>
                    {
                        await _viewModel.SideMenuItemClickedAsync(item);
                        string lastChar = WvWebApp.CurrentUrl.Substring(WvWebApp.CurrentUrl.Length - 1);
                        if (lastChar == "/" && item.Route.Contains("hub"))
                        {
                            AvoidPageCacheOnHubUrl(item.Route);
                        }
                    };
                    sideMenuItemView.GestureRecognizers.Add(tapGestureRecognizer);
                    // The binding path is chosen once from IsSelected when the view is built, so a
                    // change in selection only shows after the menu is built again.
                    sideMenuItemView.SetBinding(VisualElement.BackgroundColorProperty, new Binding
                    {
                        Source = _viewModel,
                        Mode = BindingMode.Default,
                        Path = item.IsSelected ? nameof(_viewModel.MenuItemSelectedBackground) : nameof(_viewModel.BrowserSplashBackground)
                    });
                    menuItemsList.Children.Add(sideMenuItemView);
                    break;
                case SideMenuItemType.MenuSectionTitle:
                    var menuSectionView = new MenuSectionTitleView
                    {
                        SectionTitle = item.Title
                    };
                    menuItemsList.Children.Add(menuSectionView);
                    break;
                case SideMenuItemType.MenuSectionSeparator:
                    var menuSectionSeparatorView = new MenuSectionSeparatorView();
                    menuItemsList.Children.Add(menuSectionSeparatorView);
                    break;
                default:
                    break;
            }
        }

        MainThread.BeginInvokeOnMainThread(() => SidebarPage.slMenuItems.Children.Add(menuItemsList));
    }

    /// <summary>
    /// The token has to be fetched before OnInitialized, because the source URL for apps that take
    /// a token is built from it.
    /// </summary>
    private async Task InitializePageAsync()
    {
        await SetAccessTokenAsync();
        OnInitialized();
    }

    /// <summary>
    /// Keeps the current user's access token and its expiry (round-trip UTC text) for the web
    /// apps that take a token. Without a token both stay empty.
    /// </summary>
    private async Task SetAccessTokenAsync()
    {
        try
        {
            var tokenInfo = await _authService.GetTokenInfo();
            _accessToken = tokenInfo?.AccessToken ?? string.Empty;
            // The "o" format writes the expiry as round-trip ISO 8601 text, which keeps the UTC
            // offset.
            _expiresAt = tokenInfo is null ? string.Empty : tokenInfo.ExpiresAtUtc.ToString("o");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting the access token for the web app.", nameof(SetAccessTokenAsync));
        }
    }

    /// <summary>
    /// Loads a hub page again from the server instead of the web view's cache: the route gets a
    /// query value of its own.
    /// </summary>
    private void AvoidPageCacheOnHubUrl(string route)
    {
        // Appends a ticks value to the route with the right separator. For example, "a/hub"
        // becomes "a/hub?nocache=<ticks>" and "a/hub?x=1" becomes "a/hub?x=1&nocache=<ticks>". The
        // ticks differ on each call, so the URL is never the same twice.
        var separator = route.Contains('?') ? "&" : "?";
        WvWebApp.Source = new UrlWebViewSource
        {
            Url = $"{route}{separator}nocache={DateTime.UtcNow.Ticks}"
        };
    }

    /// <summary>
    /// Chooses the layout first and then sets the source. A route that matches the host fragments
    /// but has no app entry keeps its current margins.
    /// </summary>
    private void OnInitialized()
    {
        //requires setting the margin to show the internal menu bar
        if ((_routeUrl.Contains("crewunion.example") ||
            _routeUrl.Contains("knowncrewmember")) &&
            !_routeUrl.Contains("resetpassword") &&
            !_routeUrl.Contains("privacy"))
        {
            if (_currentApp is not null)
            {
                // Apps with a fixed-size nav bar use 64, and other apps keep the height already
                // held in the view model.
                _viewModel.NavBarHeight = _currentApp.HasFixedSizeNavBar ? 64d : _viewModel.NavBarHeight;
                ChevronsLayout.IsVisible = _currentApp.ShowNavigationChevrons;
                // The web view moves down by the nav bar height unless the app both hides the nav
                // bar and has no nav bar CSS class, in which case it fills from the top.
                WvWebApp.Margin = !_currentApp.ShowNavBar && string.IsNullOrEmpty(_currentApp.NavBarCSSClass)
                    ? new Thickness(0, 0, 0, 0) : new Thickness(0, _viewModel.NavBarHeight, 0, 0);

                // Lifts the nav bar above the web view. The else branch sets it back to 0.
                SlNavBar.ZIndex = 1;
                SlSplash.Margin = new Thickness(0, _viewModel.NavBarHeight, 0, 0);
            }
        }
        else
        {
            WvWebApp.Margin = new Thickness(0);
            SlNavBar.ZIndex = 0;
            SlSplash.Margin = new Thickness(0);
        }
        if (_currentApp is not null)
        {
            // Apps that take a token get a URL from TransformUrl built with the token and the
            // app's custom and redirect URLs, and other apps load the route unchanged.
            WvWebApp.Source = new UrlWebViewSource
            {
                Url = _currentApp.TakesAuthToken
                ? _websiteExternalLinksViewModel.TransformUrl(_routeUrl, _accessToken, _currentApp.CustomUrl, _currentApp.RedirectUrl)
                : _routeUrl
            };
        }
        else
        {
            WvWebApp.Source = new UrlWebViewSource
            {
                Url = _routeUrl
            };
        }
        // Shows the web view and hides the splash as soon as a source is set, without waiting for
        // the page to finish loading.
        WvWebApp.IsVisible = true;
        SlSplash.IsVisible = false;
    }

    /// <summary>
    /// Announces that navigation has finished, then puts the user settings, nav bar visibility and
    /// the session-storage token into one script and evaluates it in a single call, with the token
    /// step added last.
    /// </summary>
    private void HandleSentinelOpeningForTheSecondTime()
    {
        WeakReferenceMessenger.Default.Send(new NavigationFinishedMessage());

        var jsScriptBuilder = new StringBuilder();
        ApplyUserConfigurationAndNavbarVisiblity(jsScriptBuilder);
        StringUtilities.AppendScriptWrappedInTryCatch(jsScriptBuilder, WebViewHelpers.GenerateScriptToSetSessionStorage(_accessToken, _expiresAt));
        _ = WvWebApp.EvaluateJavaScriptAsync(jsScriptBuilder.ToString());
    }

    /// <summary>
    /// Elapsed is raised on a thread pool thread, so the visibility changes are posted to the main
    /// thread, while the login flags are set directly on this thread.
    /// </summary>
    private void OnTimedEvent(object source, ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            SlSplash.IsVisible = false;
            WvWebApp.IsVisible = true;
        });

        _isLoggedIn = true;
        // Turning the timer off after the first tick makes it fire only once per start.
        _timer.Enabled = false;

        // The trip login flag is set only when this page's route is the trip info redirect URL.
        if (_routeUrl == _viewModel.TripInfoDetails.RedirectUrl)
        {
            _isLoggedInTrip = true;
        }
    }
}
