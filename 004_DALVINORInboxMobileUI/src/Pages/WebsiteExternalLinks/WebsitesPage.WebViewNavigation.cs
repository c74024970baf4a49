/*
 * Drives the page's web view through its navigation events. Before each load, the navigating
 * handler cancels, redirects or hands off URLs: to the system browser, the dialer, mail or SMS
 * apps, a file saver, a PDF viewer, a modal external-links page or the side menu. After each load,
 * the navigated handler skips authorization entries in the history and builds one JavaScript
 * string, which it runs once. That script can fill logins, set storage, hide the navbar and apply
 * theme and font size. The two handlers share the page fields `_lastNavigatingUrl`,
 * `_previousUrl`, `_needsToLogin` and `_needsToComeBackFromExternalLinks`, so each handler's
 * choices change what the other does on the next event.
 */
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core.Extensions;
using System.Text;
using CommunityToolkit.Maui.Views;
using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINORWebsiteExternalLinks = DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Models;
using System.Timers;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.RES;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using System.Linq;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application;
using static DALVINOR.Inbox.Mobile.UI.Constants.ApplicationRoutes;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public partial class WebsitesPage : FlyoutPage
{
    /// <summary>
    /// Handles the Navigated event of the wvWebApp control.
    /// This method is processed when the page is completed loading.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="WebNavigatedEventArgs"/> instance containing the event data.</param>
    private async void wvWebApp_Navigated(object sender, WebNavigatedEventArgs e)
    {
        // The loading indicator is cleared first, so it is off on every exit path below, including
        // early returns and caught exceptions.
        _viewModel.IsLoading = false;
        try
        {
            // While this flag is set, each completed load immediately steps back again, so back
            // navigation skips over authorization pages. For example, with history [A, auth, B] at
            // B: the previous entry is auth and two earlier entries exist, so the flag stays set
            // and the view goes back to auth. The next event at auth finds A before it, which is
            // not auth, so it clears the flag and goes back once more. The event at A then falls
            // through to normal processing.
            if (_viewModel.IsWebViewKeepNavigatingBack)
            {
                // Reads the native Android history list, because the MAUI web view does not expose
                // history entries or the current index.
                var webViewBackForwardList = (this.WvWebApp.Handler.PlatformView as Android.Webkit.WebView).CopyBackForwardList();
                // Collects every entry before the current one, newest first; only its count is
                // used below.
                var historyList = new List<Android.Webkit.WebHistoryItem>();
                if (webViewBackForwardList.CurrentIndex > 0)
                {
                    for (int i = webViewBackForwardList.CurrentIndex - 1; i >= 0; i--)
                    {
                        historyList.Add(webViewBackForwardList.GetItemAtIndex(i));
                    }
                }

                // Stops the chain at the start of history or when the previous entry is not an
                // authorization URL. `GoBack` still runs afterwards, so this one last step still
                // happens.
                if (webViewBackForwardList.CurrentIndex < 1 || !webViewBackForwardList.GetItemAtIndex(webViewBackForwardList.CurrentIndex - 1).Url.IsAuthorizationUrl())
                {
                    _viewModel.IsWebViewKeepNavigatingBack = false;
                }
                else if (webViewBackForwardList.GetItemAtIndex(webViewBackForwardList.CurrentIndex - 1).Url.IsAuthorizationUrl() && historyList.Count > 1)
                {
                    _viewModel.IsWebViewKeepNavigatingBack = true;
                }

                this.WvWebApp.GoBack();
                return;
            }

            // Mirrors the back-skipping above, but moves forward over authorization pages.
            if (_viewModel.IsWebViewKeepNavigatingForward)
            {
                var webViewBackForwardList = (this.WvWebApp.Handler.PlatformView as Android.Webkit.WebView).CopyBackForwardList();
                var historyList = new List<Android.Webkit.WebHistoryItem>();
                if (webViewBackForwardList.CurrentIndex < webViewBackForwardList.Size - 1)
                {
                    // Starts at the current index, so the list holds the current entry and every
                    // later one.
                    for (int i = webViewBackForwardList.CurrentIndex; i < webViewBackForwardList.Size; i++)
                    {
                        historyList.Add(webViewBackForwardList.GetItemAtIndex(i));
                    }
                }

                // The list is non-empty only when a later entry exists, so `CurrentIndex + 1` is a
                // valid index here. At the end of history the flag is left as it is and processing
                // continues.
                if (historyList.Any())
                {
                    if (!webViewBackForwardList.GetItemAtIndex(webViewBackForwardList.CurrentIndex + 1).Url.IsAuthorizationUrl())
                    {
                        _viewModel.IsWebViewKeepNavigatingForward = false;
                    }
                    else if (webViewBackForwardList.GetItemAtIndex(webViewBackForwardList.CurrentIndex + 1).Url.IsAuthorizationUrl() && historyList.Count > 1)
                    {
                        _viewModel.IsWebViewKeepNavigatingForward = true;
                    }

                    this.WvWebApp.GoForward();
                    return;
                }
            }

            // `&&` binds tighter than `||`, so this reads as (a successful LinkClick.aspx load) or
            // (any PDF URL). Both reveal the view without running any scripts.
            if (e.Url.ToLowerInvariant().Contains("union-portal.example/LinkClick.aspx".ToLowerInvariant()) && e.Result == WebNavigationResult.Success || e.Url.IsPdfFileUrl())
            {
                SlSplash.IsVisible = false;
                WvWebApp.IsVisible = true;
                _viewModel.IsLoading = false;
                UpdateBackForwardArrowsColor();
                return;
            }

            // This delay value is replaced with 1000 before the delayed reveal below uses it.
            _waitLoadingMilliseconds = 2000;
            // Without a user account service, no credential scripts can be built, so the page is
            // only revealed.
            if (_userAccountService == null)
            {
                SlSplash.IsVisible = false;
                WvWebApp.IsVisible = true;
                return;
            }

            string lowerCurrentUrl = e.Url.ToLowerInvariant();
            // Every branch below appends script fragments here; the combined script is evaluated
            // once near the end.
            StringBuilder jsScriptBuilder = new StringBuilder();
            // `CheckIfLoginPageUrl` also hides the web view and shows the splash when it returns
            // true.
            if (CheckIfLoginPageUrl(lowerCurrentUrl))
            {
                if (String.IsNullOrEmpty(lowerCurrentUrl))
                {
                    return;
                }

                // The login script is injected only when the URL differs from the last one passed
                // to `SetNeedToLogin`, so reloading the same login page does not inject it again.
                if (lowerCurrentUrl != _previousUrl)
                {
                    jsScriptBuilder.AppendScriptWrappedInTryCatch(WebViewHelpers.CreateDalvinorLoginJavaScriptAsync(lowerCurrentUrl));
                }

                SetNeedToLogin(lowerCurrentUrl);
            }

            // The credential script for the ResLogin page is added only when the stored RES
            // credentials exist and validate. Otherwise the helper has already opened a setup
            // popup or sent a route message.
            if (lowerCurrentUrl.Contains($"{DALVINORWebsiteExternalLinks.ADFSLogin.TASC_OLD_URL}/Sabre/ResLogin.aspx".ToLowerInvariant()))
            {
                if (await ValidateOrCheckIfExistResCredentialsAsync() == true)
                {
                    jsScriptBuilder.AppendScriptWrappedInTryCatch(await WebViewHelpers.CreateTascSabreResLoginJavaScriptCreationAsync());
                    SetNeedToLogin(lowerCurrentUrl);
                }

                _logger.LogCustomEventToAppInsights(
                    $"Navigate and build/execute script for RES",
                    new Dictionary<string, string>
                    {
                        { "RESJavaScriptBuilder", WebViewHelpers.SumarryForLog },
                    });
            }

            // Reads both the message label and the whole page HTML before deciding. A sign-in
            // problem shown in the label logs, shows a popup and returns without running any
            // script.
            if (lowerCurrentUrl.Contains($"{DALVINORWebsiteExternalLinks.ADFSLogin.TASC_OLD_URL}/Sabre/Decs.aspx".ToLowerInvariant()) ||
               lowerCurrentUrl.Contains("sabrelogin"))
            {
                string sabreWarningDisplay = await WvWebApp.EvaluateJavaScriptAsync("(function() { var el = document.getElementById('cph_main_MessageLabel'); return el ? el.textContent : null; })()");
                string html = await WvWebApp.EvaluateJavaScriptAsync("document.documentElement.outerHTML");
                if (sabreWarningDisplay != null)
                {
                    if (sabreWarningDisplay.Contains("DECS SignIn Problem"))
                    {
                        _logger.LogCustomEventToAppInsights(
                        $"Warning dialog showed on Sabre login page",
                        new Dictionary<string, string>
                        {
                            { "HtmlError", sabreWarningDisplay },
                        });
                        await _nativePopupService.ShowBasicPopup("Error with Sabre Password. Force close DALVINOR Pilot and try again.");
                        return;
                    }
                }

                // A sign-in problem found anywhere in the HTML only sets a reset flag in
                // preferences; processing then continues.
                if (html != null && html.Contains("DECS SignIn Problem"))
                {
                    _preferencesService.Set("needSABREReset", true);
                }

                // Saves this URL so a RES password setup popup opened later is constructed with
                // it.
                _backMauiNavigationRoute = lowerCurrentUrl;
                jsScriptBuilder.AppendScriptWrappedInTryCatch(await WebViewHelpers.CreateTascSabreDecsLoginJavaScriptCreationAsync());
                SetNeedToLogin(lowerCurrentUrl);
                SlSplash.IsVisible = false;
                WvWebApp.IsVisible = true;
                _logger.LogCustomEventToAppInsights(
                    $"Navigate and build/execute script for DESC",
                    new Dictionary<string, string>
                    {
                        { "DESCJavaScriptBuilder", WebViewHelpers.SumarryForLog },
                    });
            }

            // Adds the script produced by `SetEncryptedSabrePasswordToWebLocalStorage` to the same
            // builder.
            if (lowerCurrentUrl.Contains("marketplace") || lowerCurrentUrl.Contains("sequence-viewer"))
            {
                await SetEncryptedSabrePasswordToWebLocalStorage(jsScriptBuilder);
            }

            if (lowerCurrentUrl.Contains("quickflt2.aspx"))
            {
                jsScriptBuilder.AppendScriptWrappedInTryCatch(await WebViewHelpers.CreateTascSabreDecsLoginJavaScriptCreationAsync());
                SetNeedToLogin(lowerCurrentUrl);
            }

            // The reserve login script is injected on a new URL, and also on every load of the
            // reserve login page even when the URL repeats.
            if (lowerCurrentUrl.Contains(DALVINORWebsiteExternalLinks.ADFSLogin.RESERVE_PATH))
            {
                if (lowerCurrentUrl != _previousUrl || lowerCurrentUrl.Contains("reserve.union-portal.example/login"))
                {
                    jsScriptBuilder.AppendScriptWrappedInTryCatch(await WebViewHelpers.DalvinorReserveLoginJavaScriptCreationAsync());
                }

                SetNeedToLogin(lowerCurrentUrl);
                SlSplash.IsVisible = false;
                WvWebApp.IsVisible = true;
            }

            // Navbar hiding and theme or font settings are appended on every normal load that
            // reaches this point.
            ApplyUserConfigurationAndNavbarVisiblity(jsScriptBuilder);

            // Apps that take a token get the access token and its expiry written to session
            // storage, and the nav bar is raised above the web view.
            if (_currentApp.TakesAuthToken == true)
            {
                SlSplash.IsVisible = false;
                WvWebApp.IsVisible = true;
                SlNavBar.ZIndex = 1;
                jsScriptBuilder.AppendScriptWrappedInTryCatch(WebViewHelpers.GenerateScriptToSetSessionStorage(_accessToken, _expiresAt));
            }

            // While a login is still required and neither login flag is set, the timer is started
            // with a 2500 ms interval and the splash stays up.
            if (!_isLoggedIn && !_isLoggedInTrip && _needsToLogin)
            {
                _timer.Interval = 2500;
                _timer.Enabled = true;
            }
            else
            {
                _waitLoadingMilliseconds = 1000;
                // Waits on a background thread so the UI thread is not blocked. The visibility
                // change is marshalled back to the main thread after about one second.
                Task.Run(() =>
                {
                    Task.Delay(_waitLoadingMilliseconds).Wait();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        SlSplash.IsVisible = false;
                        WvWebApp.IsVisible = true;
                    });
                });

                // Rewrites every link's target to `_self`, so links open inside this web view and
                // raise the navigation events here.
                jsScriptBuilder.AppendScriptWrappedInTryCatch(@"(function() {
						var links = document.getElementsByTagName('a');
						for (var i = 0; i < links.length; i++)
						{
							links[i].setAttribute('target', '_self');
						}})()");
            }

            // Skips evaluation when no fragment was appended.
            if (!string.IsNullOrWhiteSpace(jsScriptBuilder.ToString()))
            {
                await WvWebApp.EvaluateJavaScriptAsync(jsScriptBuilder.ToString());
            }

            WebViewHelpers.HandleZoomSettings(_currentApp, this.WvWebApp);
            UpdateBackForwardArrowsColor();
        }
        catch (Exception ex)
        {
            // The handler is async void, so exceptions are caught and logged here rather than
            // propagating.
            _logger.LogError(ex, "Error occurred, when webview perform navigation.");
        }
    }

    /// <summary>
    /// Does nothing when no current app is set. The navbar is hidden only when the app disables it
    /// and supplies a non-empty CSS class. Window properties for dark mode and font size are set in
    /// every other case.
    /// </summary>
    private void ApplyUserConfigurationAndNavbarVisiblity(StringBuilder jsScriptBuilder)
    {
        if (_currentApp != null)
        {
            if (_currentApp.ShowNavBar == false && !string.IsNullOrEmpty(_currentApp.NavBarCSSClass))
            {
                jsScriptBuilder.AppendScriptWrappedInTryCatch(WebViewHelpers.GenerateScriptToHideNavbar(_currentApp.NavBarCSSClass));
            }

            jsScriptBuilder.AppendScriptWrappedInTryCatch(WebViewHelpers.GenerateScriptToSetWindowProperties(_viewModel.UserApplicationConfiguration.IsDark, _viewModel.UserApplicationConfiguration.FontSize));
        }
    }

    /// <summary>
    /// Returns true only when an account exists, it reports RES credentials, the credentials view
    /// model is present and validation passes. A missing account or a missing view model yields
    /// false. Missing credentials open the setup popup; credentials that fail validation send a
    /// message routing to the RES password page.
    /// </summary>
    private async Task<bool> ValidateOrCheckIfExistResCredentialsAsync()
    {
        var lastUserAccount = await _userAccountService.GetUserAccountAsync();
        if (lastUserAccount != null)
        {
            if (lastUserAccount.ContainsRESCreds == false)
            {
                // The handler attached here is removed again in `OnDisappearing`.
                _popup = new MAUIConfirmationPopupRESPasswordSetup(_popupWrapper, _viewModel, _backMauiNavigationRoute);
                _popup.OnCloseRESConfirmationPopup += Popup_OnCloseRESConfirmationPopup;
                await _popupWrapper.OpenPopupAsync(_popup);
                return false;
            }

            if (_resCredentialsViewModel != null)
            {
                var resCredentialsAreValid = await _resCredentialsViewModel.ValidateExistingRESCredsAsync(lastUserAccount);
                if (resCredentialsAreValid == false)
                {
                    WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new Core.Models.NavMenuItemDetails { Route = "/res", Title = "RES password", NavigateToBlazorPageOnBackClick = false }));
                    return resCredentialsAreValid;
                }

                return resCredentialsAreValid;
            }
        }

        return false;
    }

    /// <summary>
    /// When the RES setup popup closes, the view steps back from the page that needed the
    /// credentials, if there is history to return to.
    /// </summary>
    private void Popup_OnCloseRESConfirmationPopup()
    {
        if (WvWebApp.CanGoBack)
        {
            WvWebApp.GoBack();
        }
    }

    /// <summary>
    /// Handles the OnDisappearing event of the ContentPage.
    /// This method is processed when the user navigates away from the webpage.
    /// </summary>
    protected override void OnDisappearing()
    {
        // Resets the Android soft-input mode to Pan while leaving the page.
        Microsoft.Maui.Controls.Application
            .Current
            .On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
            .UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        // Detaches the timer handler and all message subscriptions so this page receives no
        // callbacks after it disappears.
        _timer.Elapsed -= OnTimedEvent;
        WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<CloseNavSideMenuMessage>(this);
        WeakReferenceMessenger.Default.Unregister<BioSplashVisibilityMessage>(this);
        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ExternalLinksPageClosedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<UserConfigurationUpdatedMessage>(this);
        if (_popup != null)
        {
            _popup.OnCloseRESConfirmationPopup -= Popup_OnCloseRESConfirmationPopup;
        }

        base.OnDisappearing();
    }

    /// <summary>
    /// Handles the Navigating event of the wvWebApp control
    /// This method is processed when the webpage is about to load.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="WebNavigatingEventArgs"/> instance containing the event data.</param>
    private async void wvWebApp_Navigating(object sender, WebNavigatingEventArgs e)
    {
        // DALVINOR PERSONAL APP INTEGRATION START
        if (e.Url.StartsWith("apaapp:/storeSabrePassword/?pass="))
        {
            // Custom-scheme messages from the companion app are cancelled and handed to the view
            // model instead of being loaded.
            PreventNavigation(e);
            await _websiteExternalLinksViewModel.HandleCrossAppMessages(e.Url);
            return;
        }

        // DALVINOR PERSONAL APP INTEGRATION END
        _viewModel.IsLoading = _viewModel.CurrentPageName == "Sabre" && e.Url != "about:blank";
        // Repeated navigation to the same URL is cancelled, except for the Decs.aspx page, which
        // may load again.
        if (_lastNavigatingUrl == e.Url && !e.Url.Contains("https://tasc.union-portal.example/Sabre/Decs.aspx"))
        {
            PreventNavigation(e);
            return;
        }

        // These hosts are cancelled in the web view and opened with the system launcher when the
        // device can open them.
        if (e.Url.Contains("https://aa.comply365.net") ||
            e.Url.Contains("https://aa.comply365.net/FRM/") || e.Url.Contains("https://pfloginapp.cloud.aa.com/loginb2e") || e.Url.Contains("https://www.google.com/recaptcha/enterprise/anchor"))
        {
            PreventNavigation(e);
            if (await Launcher.CanOpenAsync(e.Url))
            {
                await Launcher.OpenAsync(e.Url);
            }
            else
            {
                _logger.LogError("Unable to open external browser for " + e.Url);
            }

            return;
        }

        string lowerCurrentUrl = e.Url.ToLowerInvariant();
        // Shows the splash early for a login page of the commute client, except during a silent
        // token refresh.
        if (WebViewHelpers.IsURLLoginPage(lowerCurrentUrl) && !lowerCurrentUrl.Contains(SILENT_TOKEN_REFRESH) && lowerCurrentUrl.Contains(COMMUTE_CLIENT_ID))
        {
            SlSplash.IsVisible = true;
            WvWebApp.IsVisible = false;
        }

        // Set when the external-links modal was opened. The first navigation after it closes is
        // cancelled, and the last URL is cleared so the same link can open the modal again.
        if (_needsToComeBackFromExternalLinks)
        {
            PreventNavigation(e);
            _needsToComeBackFromExternalLinks = false;
            _lastNavigatingUrl = string.Empty;
            UpdatePageTopMargin();
            return;
        }

        DownloadButton.IsVisible = false;

        // Connection checks, frames and OAuth error or auth pages matching these patterns are
        // never loaded here.
        if (e.Url.Contains("CheckConnection") || e.Url.Contains("bscframe") ||
            e.Url.Contains("signin/oauth/error") || e.Url.Contains("accounts.google.com/o/oauth2/auth?redirect_uri"))
        {
            PreventNavigation(e);
            return;
        }

        // On iOS, the user preferences host is built from the stored environment name, lowercased
        // and added as a subdomain unless it is Production. Reaching that host right after an
        // OAuth launch is cancelled once, and the flag is cleared.
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            string latestEnvironment = _preferencesService.GetFromDefault<string>("latestEnvironment", "");
            string route = (!string.Equals(latestEnvironment, EnvironmentType.Production.ToString(), StringComparison.InvariantCultureIgnoreCase))
                     ? "https://userprefs." + latestEnvironment.ToLowerInvariant() + ".union-portal.example/"
                     : "https://userprefs.union-portal.example/";
            // _launchedGoogleAuth and this check make sure google oauth is not launched a second time
            // when the user switches from one screen to another on the website pages.
            if (_launchedGoogleAuth && e.Url.Contains(route))
            {
                _launchedGoogleAuth = false;
                PreventNavigation(e);
                return;
            }
        }

        // Any OAuth URL other than a revoke request sets the flag checked above and opens the
        // system browser; this branch does not cancel the web view's own navigation.
        if (e.Url.Contains("auth/google") && !e.Url.Contains("auth/google/revoke"))
        {
            _launchedGoogleAuth = true;
            var auth = new Uri(e.Url);
            await Browser.Default.OpenAsync(auth, new BrowserLaunchOptions
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                TitleMode = BrowserTitleMode.Show,
                PreferredToolbarColor = Colors.Violet,
                PreferredControlColor = Colors.SandyBrown
            });
            return;
        }

        // For base64 download links, the file name is read from the first `file-name` element with
        // quotes removed. The payload is the URL with the download host and the base64 marker
        // stripped; both are passed to the file saver.
        if (e.Url.Contains(BASE64_LINK_ATTRIBUTE))
        {
            PreventNavigation(e);
            string fileName = (await WvWebApp.EvaluateJavaScriptAsync("document.getElementsByClassName('file-name')[0].textContent") ?? string.Empty).Replace("\"", "");
            string hrefValue = e.Url.Replace(DOWNLOAD_HOST, "");

            hrefValue = hrefValue.Replace(BASE64_LINK_ATTRIBUTE, "");
            await _fileSaverService.StoreFileToFolderSelectedByUserAsync(fileName, hrefValue);
            return;
        }

        if (e.Url.IsPdfFileUrl())
        {
            await HandlePdfOpeningAsync(e.Url);
            return;
        }

        // The whole URL is lowercased before it is launched.
        if (e.Url.ToLowerInvariant().Contains("mailto:") || e.Url.ToLowerInvariant().Contains("sms:"))
        {
            PreventNavigation(e);
            await Launcher.OpenAsync(new Uri(e.Url.ToLower()));
            return;
        }

        // Phone links are cancelled. The dialer opens only when a number can be extracted and the
        // device supports dialing.
        if (e.Url.ToLowerInvariant().Contains("tel:"))
        {
            PreventNavigation(e);
            string phone = HttpUrlUtilities.GetPhoneNumberFromUrl(e.Url);
            if (!string.IsNullOrEmpty(phone))
            {
                OnPhoneClick(phone);
            }

            return;
        }

        // Evaluated against this page's own route URL; matching links go to the external-links
        // modal.
        bool shouldBeOpenedAsExternalLink = DALVINOR.Inbox.Mobile.UI.Helpers.WebViewHelpers.IsExternalLinksUrl(e.Url, _routeUrl);
        if (shouldBeOpenedAsExternalLink)
        {
            await HandleExternalLinksUrl(e);
            return;
        }

        await CheckNeedAndHandleTypeOneBrowserNavigation(e);
    }

    /// <summary>
    /// Maps the URL to an app name, treating "Login" as no name so login URLs never trigger a
    /// hand-off. A matching URL closes this page and sends it to the side-menu navigation. The last
    /// URL is set before the attempt and cleared only after the message is sent. The Decs.aspx
    /// early return therefore leaves it set, which blocks an immediate repeat of that hand-off.
    /// </summary>
    private async Task CheckNeedAndHandleTypeOneBrowserNavigation(WebNavigatingEventArgs e)
    {
        string navigatingAppName = ApplicationRoutes.GetNameByRoute(e.Url);
        navigatingAppName = navigatingAppName == "Login" ? string.Empty : navigatingAppName;
        if (IsNeededToOpenTypeOneBrowser(e, navigatingAppName) && _lastNavigatingUrl != e.Url)
        {
            _lastNavigatingUrl = e.Url;
            try
            {
                if (e.Url.Contains("https://tasc.union-portal.example/Sabre/Decs.aspx"))
                {
                    return;
                }

                // close website page here
                await _mainPageNavigation.ClosePageAsync(true);

                // go to sidebar menu navigation and pass this URL
                WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new Core.Models.NavMenuItemDetails { Route = e.Url, Title = navigatingAppName }));
                _lastNavigatingUrl = string.Empty;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occured when closing modal popup inside maui page");
            }
        }
    }

    /// <summary>
    /// Always cancels the web view navigation, but pushes the modal only for a URL different from
    /// the last one. This prevents the same link from stacking duplicate modals.
    /// </summary>
    private async Task HandleExternalLinksUrl(WebNavigatingEventArgs e)
    {
        PreventNavigation(e);
        if (_lastNavigatingUrl != e.Url)
        {
            _lastNavigatingUrl = e.Url;
            _needsToComeBackFromExternalLinks = true;
            try
            {
                await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushModalAsync(_pagesFactory.ConstructPage<ExternalLinksPage>(e.Url));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occured when try open modal popup inside maui page");
            }
        }
    }

    /// <summary>
    /// "login" is removed case-sensitively before the known-route lookup. The URL must also differ
    /// from this page's route URL and belong to an app marked as a type-one browser app.
    /// </summary>
    private bool IsNeededToOpenTypeOneBrowser(WebNavigatingEventArgs e, string navigatingAppName)
    {
        string url = e.Url;
        if (url.Contains("login"))
        {
            url = url.Replace("login", string.Empty);
        }

        return !string.IsNullOrEmpty(navigatingAppName)
               && _routeUrl != e.Url
               && ApplicationRoutes.IsKnownRoute(url)
               && _viewModel.IsAppFromTypeOneBrowser(e.Url);
    }

    /// <summary>
    /// The download button is shown even when no viewer URL is returned. The web view is pointed at
    /// the viewer only when one is returned, which raises a new navigating event.
    /// </summary>
    private async Task HandlePdfOpeningAsync(string pdfUrl)
    {
        _viewModel.IsLoading = true;
        string pdfViewerUrl = await _websiteExternalLinksViewModel.GeneratePdfViewerUrlAsync(pdfUrl);
        DownloadButton.IsVisible = true;
        _viewModel.IsLoading = false;

        if (!string.IsNullOrEmpty(pdfViewerUrl))
        {
            this.WvWebApp.Source = new UrlWebViewSource
            {
                Url = pdfViewerUrl,
            };
        }
    }

    /// <summary>
    /// Ignores clicks while the button is hidden. The PDF is downloaded only when the confirmation
    /// popup returns true; a null result means no download.
    /// </summary>
    private async void DownloadClicked(object sender, EventArgs eventArgs)
    {
        if (!DownloadButton.IsVisible)
        {
            return;
        }

        try
        {
            var result = await this.ShowPopupAsync(new DownloadConfirmationPopup(_viewModel));
            if (result != null && (bool)result)
            {
                await _websiteExternalLinksViewModel.DownloadCurrentlyOpenedPdfFileAsync();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error in DownloadTapped.");
        }
    }

    /// <summary>
    /// Does nothing on devices without dialer support.
    /// </summary>
    private static void OnPhoneClick(string phoneNumber)
    {
        if (PhoneDialer.IsSupported)
        {
            PhoneDialer.Open(phoneNumber);
        }
    }

    /// <summary>
    /// Besides testing the URL, this hides the web view behind the splash as a side effect when the
    /// URL is a login page.
    /// </summary>
    private bool CheckIfLoginPageUrl(string url)
    {
        if (WebViewHelpers.IsURLLoginPage(url))
        {
            WvWebApp.IsVisible = false;
            SlSplash.IsVisible = true;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Records the URL that `_previousUrl` comparisons use to avoid injecting the same login script
    /// twice. The flag it sets is read by the navigated handler to decide whether to start the
    /// timer.
    /// </summary>
    private void SetNeedToLogin(string currentUrl)
    {
        _needsToLogin = true;
        _previousUrl = currentUrl;
    }

    /// <summary>
    /// Closes the flyout menu.
    /// </summary>
    private void CloseMenuClicked(object sender, EventArgs e)
    {
        IsPresented = false;
    }
}
