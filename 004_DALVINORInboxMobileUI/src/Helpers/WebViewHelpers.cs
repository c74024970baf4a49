/*
 * Generates JavaScript strings that a WebView injects into pages. The scripts fill and submit
 * login forms with the stored user's credentials, hide navigation bars, pass theme, font size and
 * tokens into window and storage, and clear them again. Other members classify URLs for
 * navigation: login pages, links to open externally, same-host checks and back-navigation rules.
 * All state is static: the constructor stores the services and starts an account load into
 * _userAccount without waiting for it. The async creation methods reload the account before use,
 * while the synchronous builders read whatever _userAccount holds at that moment.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.ExtensionMethods;
using System.Web;

namespace DALVINOR.Inbox.Mobile.UI.Helpers;

public class WebViewHelpers
{
    private static IUserAccountService _userAccountService;
    private static UserAccount? _userAccount;
    private static MainLayoutViewModel _mainLayoutViewModel;
    private static ICookieManagerService _cookieManagerService;
    /// <summary>
    /// Holds the last script built by CreateTascSabreDecsLoginJavaScriptCreationAsync, which also
    /// returns it.
    /// </summary>
    public static String sumarry = string.Empty;
    /// <summary>
    /// Copy of the last login script with the password replaced by a true/false presence flag,
    /// written by the creation methods.
    /// </summary>
    public static string? SumarryForLog;
    private static IPreferencesService _preferencesService;


    /// <summary>
    /// Instance arguments go into static fields, so every static method uses the services of the
    /// most recently constructed instance.
    /// </summary>
    public WebViewHelpers(IUserAccountService userAccountService, MainLayoutViewModel mainLayoutViewModel, ICookieManagerService cookieManagerService, IPreferencesService preferencesService)
    {
        _userAccountService = userAccountService;
        _mainLayoutViewModel = mainLayoutViewModel;
        _cookieManagerService = cookieManagerService;
        _preferencesService = preferencesService;
        SetUserAccount();
    }
    
    /// <summary>
    /// Because this is async void, the constructor does not wait: _userAccount stays null until the
    /// call completes, and any exception is not passed back to the caller.
    /// </summary>
    private async void SetUserAccount()
    {
        _userAccount = await _userAccountService.GetUserAccountAsync();
    }
    
    /// <summary>
    /// Appends a viewport meta tag that fixes the scale at 1.0 and turns off user scaling.
    /// </summary>
    public const string ZOOM_DISABLE_SCRIPT = @"var meta = document.createElement('meta');meta.name = 'viewport';meta.content = 'width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no';var head = document.getElementsByTagName('head')[0];head.appendChild(meta);";
    public const string FLIGHT_AWARE_TRACK_PLANE_BUTTON_ID = "document.getElementById('flightPageTourStep4').click();";

    static async Task<UserAccount> GetUserAccount() => await _userAccountService.GetUserAccountAsync();

    /// <summary>
    /// Null or empty gives an empty string; otherwise quotes, backslashes and control characters
    /// are escaped so the value fits inside a single-quoted JS literal.
    /// </summary>
    private static string EncodeJsString(string? value) =>
        string.IsNullOrEmpty(value) ? string.Empty : HttpUtility.JavaScriptStringEncode(value);
    
    /// <summary>
    /// True when the URL has one of three login markers, unless it contains "/adfs/" together with
    /// the volunteer host. Example: an /adfs/ URL on that host gives false, while an authhandler
    /// URL on the same host without /adfs/ gives true.
    /// </summary>
    public static bool IsURLLoginPage(string url)
    {
        return (url.Contains("/adfs/") || url.Contains("idpinitiatedsignon") || url.Contains("authhandler")) && (!url.Contains("/adfs/") || !url.Contains("volunteer.member-portal.example"));
    }

    /// <summary>
    /// The doubled braces survive the later string.Format as single braces around the {0} slot. The
    /// result is an if block that fills and submits the form only when the status element (or, on
    /// other hosts, 'errorText') has empty innerHTML. URLs containing "login.member-portal" use one
    /// set of element ids, and all others use the second set.
    /// </summary>
    public static string CreateDalvinorLoginJavaScriptAsync(string url)
    {
        var saberIfStatement =
            "if(document.getElementById('ctl00_MainContent_lbLoginStatus').innerHTML.length === 0){{{0}}}";
        if (url.Contains("login.member-portal"))
        {
            saberIfStatement =
                BuildLoginScriptByParameters(saberIfStatement, "ctl00_MainContent_tbUser", "ctl00_MainContent_tbPassword",
                    "ctl00_MainContent_Button1", true, url);
        }
        else
        {
            saberIfStatement =
                BuildLoginScriptByParameters("if(document.getElementById('errorText').innerHTML.length === 0){{{0}}}",
                    "userNameInput", "passwordInput", "submitButton", true, url);
        }

        return saberIfStatement;
    }

    #pragma warning disable S107
    /// <summary>
    /// Builds the statements in this order: set the username field to the employee number, set the
    /// password field, tick kmsiInput when checkKeepLoggedin is true, and click the button. A
    /// missing account or an empty value becomes ''. The joined text replaces {0} in the template.
    /// </summary>
    private static string BuildLoginScriptByParameters(string saberIfStatement, string usernameInput, string paswordInput, string loginButtonName, bool checkKeepLoggedin, string url)
    {
        string usernameInputScript =
            $"document.getElementById('{usernameInput}')" +
            $".value = '{(_userAccount != null && !string.IsNullOrEmpty(_userAccount.EmployeeNumber) ? EncodeJsString(_userAccount.EmployeeNumber) : string.Empty)}';";

        string usernameOrPasswordInput =
            $"document.getElementById('{paswordInput}')" +
            $".value = '{(_userAccount != null && !string.IsNullOrEmpty(_userAccount.DalvinorPassword) ? EncodeJsString(_userAccount.DalvinorPassword) : string.Empty)}';";

        string keepLoggedInIfNeeded = string.Empty;

        if (checkKeepLoggedin)
        {
            keepLoggedInIfNeeded = $"document.getElementById('{"kmsiInput"}')" +
                                   $".checked = true;";
        }
        
        string loginButtonScript =
            $"document.getElementById('{loginButtonName}')" +
            $".click();";
        return string.Format(saberIfStatement,
            usernameInputScript + usernameOrPasswordInput + keepLoggedInIfNeeded + loginButtonScript);
    }
    #pragma warning restore S107

    /// <summary>
    /// Synchronous, and it dereferences _userAccount directly, so an account must already be
    /// loaded. The fill and click run only when both validator elements are hidden and no warning
    /// element exists; the \r\n and spaces inside the condition are just whitespace in the script.
    /// </summary>
    public static string CreateTascSabreResLoginJavaScriptAsync()
    {
        string usernameInput =
            $"document.getElementById('{"cph_main_RESUserIdTextBox"}')" +
            $".value = '{EncodeJsString(_userAccount.EmployeeNumber)}';";

        string passwordInput =
            $"document.getElementById('{"RESPwdTextBox"}')" +
            $".value = '{EncodeJsString(_userAccount.ResPassword)}';";

        string loginButtonScript =
            $"document.getElementById('{"cph_main_RESLogInButton"}')" +
            $".click();";

        return
            string.Format(
                "if(document.getElementById('cph_main_RegularExpressionValidator1').style.display === 'none'\r\n                                                 &&  document.getElementById('cph_main_RequiredFieldValidator2').style.display === 'none'\r\n                                                 && !document.getElementById('cph_main_warning')){{{0}}}", 
                usernameInput + passwordInput + loginButtonScript);
    }

    public static async Task<string> CreateTascSabreDecsLoginJavaScriptCreationAsync()
    {
        _userAccount = await GetUserAccount();

        // False when no cookie manager is set; otherwise it asks the cookie manager whether the
        // session cookie exists.
        var sabreSessionId = _cookieManagerService is not null ? await _cookieManagerService?.IsSABRESessioIDExistInCookie() : false;

        // With an existing session and the needSABREReset preference set, the script posts back
        // the footer logout link instead of logging in. The flag is then cleared, so the next call
        // produces the login script.
        if (sabreSessionId && _preferencesService.Get("needSABREReset", false))
        {
            // Defines __doPostBack in the page; it fills __EVENTTARGET and __EVENTARGUMENT on
            // TascForm and submits the form unless an onsubmit handler returns false.
            sumarry = "var theForm = document.forms['TascForm'];" +
                        "if (!theForm) {" +
                        "theForm = document.TascForm;" +
                        "}" +
                        "function __doPostBack(eventTarget, eventArgument) {" +
                        "if (!theForm.onsubmit || (theForm.onsubmit() != false)) {" +
                        "theForm.__EVENTTARGET.value = eventTarget;" +
                        "theForm.__EVENTARGUMENT.value = eventArgument;" +
                        "theForm.submit();" +
                        "}" +
                        "}" +
                        "__doPostBack('ctl00$cph_footerLeft$SabreDefaultFooter$LogOutLinkButton','');";
            _preferencesService.Set("needSABREReset", false);
        }
        else
        {
            // The login button is re-enabled before the click, because calling click() on a
            // disabled button does nothing.
            sumarry = $"document.getElementById('{"cph_main_DecsUserIdTextBox"}')" +
                      $".value = '{EncodeJsString(_userAccount.EmployeeNumber)}';" +

                      $"document.getElementById('{"DecsPwdTextBox"}')" +
                      $".value = '{EncodeJsString(_userAccount.DecsPassword)}';" +

                      $"document.getElementById('{"cph_main_DecsLogInButton"}')" +
                      $".disabled = false;" +

                      $"document.getElementById('{"cph_main_DecsLogInButton"}')" +
                      $".click();";

            SumarryForLog = String.Empty;

            // The same statements without JS encoding, with the password value replaced by a flag
            // saying whether one is stored, so this copy can be logged. On the reset branch
            // SumarryForLog keeps its previous value.
            SumarryForLog = $"document.getElementById('{"cph_main_DecsUserIdTextBox"}')" +
                      $".value = '{(_userAccount.EmployeeNumber)}';" +

                      $"document.getElementById('{"DecsPwdTextBox"}')" +
                      $".value = 'DascPassword_IsExist={(!string.IsNullOrEmpty(_userAccount.DecsPassword))}';" +

                      $"document.getElementById('{"cph_main_DecsLogInButton"}')" +
                      $".disabled = false;" +

                      $"document.getElementById('{"cph_main_DecsLogInButton"}')" +
                      $".click();";
        }
        return sumarry;
    }

    /// <summary>
    /// Reloads the account, then builds fill, enable and click statements for the RES form. In the
    /// log copy, the password assignment is replaced by a getElementById call that carries only a
    /// presence flag.
    /// </summary>
    public static async Task<string> CreateTascSabreResLoginJavaScriptCreationAsync()
    {
        _userAccount = await GetUserAccount();

        string usernameInput =
            $"document.getElementById('{"cph_main_RESUserIdTextBox"}')" +
            $".value = '{EncodeJsString(_userAccount.EmployeeNumber)}';";

        string passwordInput =
            $"document.getElementById('{"RESPwdTextBox"}')";

        string passwordInputLogging =
            $"document.getElementById('{$"password=<{(!string.IsNullOrEmpty(_userAccount.ResPassword))}>"}')";

        string passwordInputScript = passwordInput +
            $".value = '{EncodeJsString(_userAccount.ResPassword)}';";

        string loginButtonActivate =         
                $"document.getElementById('{"cph_main_RESLogInButton"}')" +
                $".disabled = false;";

        string loginButtonScript =
                $"document.getElementById('{"cph_main_RESLogInButton"}')" +
                $".click();";

        SumarryForLog = string.Empty;
        SumarryForLog = usernameInput + passwordInputLogging + loginButtonScript + loginButtonScript;

        return
                 usernameInput + passwordInputScript + loginButtonActivate + loginButtonScript;
        
    }

    /// <summary>
    /// The same shape for the reserve login page, using DecsPassword for the password field; the
    /// log copy keeps all four parts with the password replaced by a presence flag.
    /// </summary>
    public static async Task<string> DalvinorReserveLoginJavaScriptCreationAsync()
    {
        _userAccount = await GetUserAccount();

        string usernameInput =
            $"document.getElementById('{"employeeNumber"}')" +
            $".value = '{EncodeJsString(_userAccount.EmployeeNumber.ToString())}';";

        string passwordInputLogging =
            $"document.getElementById('{$"password=<{(!string.IsNullOrEmpty(_userAccount.DecsPassword))}>"}')";

        string passwordInputScript = "document.getElementById('password')" +
                                     $".value = '{EncodeJsString(_userAccount.DecsPassword)}';";

        string buttonInputActivateScript =
                $"document.getElementById('{"submit-button"}')" +
                $".disabled = false;";

        string buttonInputScript =
                $"document.getElementById('{"submit-button"}')" +
                $".click();";

        SumarryForLog = string.Empty;

        SumarryForLog = usernameInput + passwordInputLogging + buttonInputActivateScript + buttonInputScript;

        return
             usernameInput + passwordInputScript + buttonInputActivateScript + buttonInputScript;
    }


    /// <summary>
    /// Builds the same script as DalvinorReserveLoginJavaScriptCreationAsync but calls the account
    /// service directly and writes no log copy.
    /// </summary>
    public static async Task<string> CreateDalvinorReserveLoginJavaScriptAsync()
    {
        _userAccount = await _userAccountService.GetUserAccountAsync();
        
        string usernameInput =
            $"document.getElementById('{"employeeNumber"}')" +
            $".value = '{EncodeJsString(_userAccount.EmployeeNumber.ToString())}';";

        string passwordInput = "document.getElementById('password')";  

        string passwordInputScript = passwordInput +
            $".value = '{EncodeJsString(_userAccount.DecsPassword)}';";

        string buttonInputActivateScript =
                $"document.getElementById('{"submit-button"}')" +
                $".disabled = false;";

        string buttonInputScript =
                $"document.getElementById('{"submit-button"}')" +
                $".click();";

        return
             usernameInput + passwordInputScript + buttonInputActivateScript + buttonInputScript;
    }
    
    /// <summary>
    /// The selector is inserted without escaping, so it must not contain a single quote; when no
    /// element matches, the expression evaluates to null and nothing throws.
    /// </summary>
    public static string GenerateScriptToHideNavbar(string navbarName)
    {
        return $"document.querySelector('{navbarName}') ? document.querySelector('{navbarName}').style.display = 'none' : null;";
    }
    
    /// <summary>
    /// A null theme or font size skips its window and localStorage statements; font size uses the
    /// enum name in lower case. Example: (true, null) yields window.isOpenedInWebView = true,
    /// window.userTheme = "dark", appTheme set to dark in localStorage, the isOpenedInWebView item,
    /// and a storage event keyed appTheme. The event is dispatched by hand because a page's own
    /// localStorage writes do not raise storage events in that same window.
    /// </summary>
    public static string GenerateScriptToSetWindowProperties(bool? isDarkTheme, ApplicationFontSizes? fontSize)
    {
        var formattedTheme = isDarkTheme switch
        {
            true => "dark",
            false => "light",
            _ => null
        };

        var formattedFontSize = fontSize?.ToString().ToLower();

        var isSetFontSizeNeeded = fontSize is null ? String.Empty : "localStorage.setItem('formattedFontSize', '" + formattedFontSize + "');";
        var isWindowThemeExists = formattedTheme is null ? String.Empty : "window.userTheme = " + @"""" + formattedTheme + @"""" + ";";
        var isSetThemeNeeded = formattedTheme is null ? String.Empty : "localStorage.setItem('appTheme', '" + formattedTheme + "');";

        return "window.isOpenedInWebView = true;"
            + isWindowThemeExists
            + (formattedFontSize is null ? String.Empty : "window.userFontSize = " + @"""" + formattedFontSize + @"""" + ";")
            + isSetFontSizeNeeded
            + isSetThemeNeeded
            + "localStorage.setItem('isOpenedInWebView', 'true');"
            + "window.dispatchEvent(new StorageEvent('storage', {'key': 'appTheme'}));";
    }

    /// <summary>
    /// Stores the encoded value under the sabre-pass key; GenerateScriptToClearLocalStorage removes
    /// the same key.
    /// </summary>
    public static string GenerateScriptToSetSABREPassToWindowProperties(string sabrePass)
    {
        return "localStorage.setItem('sabre-pass', '" + EncodeJsString(sabrePass) + "');";
    }

    public static string GenerateScriptToClearLocalStorage()
    {
        return "localStorage.removeItem('sabre-pass');";
    }
    
    /// <summary>
    /// Puts the token and expiry into sessionStorage, then raises a storage event keyed
    /// accessToken; the doubled braces become literal braces in the script.
    /// </summary>
    public static string GenerateScriptToSetSessionStorage(string accessToken, string expiresAt)
    {
        return $"sessionStorage.setItem('accessToken', '{EncodeJsString(accessToken)}');" +
               $"sessionStorage.setItem('expiresAt', '{EncodeJsString(expiresAt)}');" +
               $"window.dispatchEvent(new StorageEvent('storage', {{'key': 'accessToken'}}));";
    }

    /// <summary>
    /// A URL opens externally when it is not in the in-app list, not on the current page's host,
    /// and not one of the view model's apps; privacy statement links on the member domain always
    /// count as external.
    /// </summary>
    public static bool IsExternalLinksUrl(string url, string currentPageUrl)
    {
        return
            (!IsTypeOneBrowserUrl(url) && !IsSameDomain(url, currentPageUrl) && !_mainLayoutViewModel.IsAppFromTypeOneBrowser(url))
            || IsPrivacyPolicyUrl(url);
    }

    /// <summary>
    /// These are substring checks and mostly case-sensitive, so broad entries such as "survey",
    /// "Auth" and "embed" match anywhere in the URL. Any URL whose lower-case form contains
    /// "privacy" is excluded.
    /// </summary>
    private static bool IsTypeOneBrowserUrl(string url)
    {
        #pragma warning disable S1067 // Expressions should not be too complex
        return (url.Contains("platform.twitter.com") || url.Contains("knowncrewmember") ||
                url.Contains("volunteer.member-portal.example") || HttpUrlUtilities.IsPdfFileUrl(url) || url.Contains("about:blank")
                || url.Contains("id.member-portal.example") || url.Contains("id.uat.member-portal.example") || url.Contains("id.integ.member-portal.example")
                || url.Contains("member-portal.example/signin-oidc") || url.Contains("https://www.member-portal.example/identity/")
                || url.Contains("member-portal.example/sabre/Decs.aspx") || url.Contains("https://tasc.member-portal.example/Sabre/SabreLogin.aspx") || url.Contains("auth.member-portal.example/adfs")
                || url.Contains("https://tasc.member-portal.example/") || url.Contains("ngsurvey")
                || url.Contains("survey") || url.Contains("Auth") || url.Contains("public.tableau.com")
                || url.Contains("oac.member-portal.example") || url.Contains("member-portal.example/404Redirect") || IsURLLoginPage(url) || url.Contains("embed")) 
                && !url.ToLower().Contains("privacy");
        #pragma warning restore S1067 // Expressions should not be too complex
    }
    
    private static bool IsPrivacyPolicyUrl(string url)
    {
        return url.Contains("member-portal.example") && url.ToLower().Contains("privacy-statement");
    }

    /// <summary>
    /// Compares Uri.Host values. Both URLs must be absolute, because the Uri constructor throws on
    /// relative or malformed input.
    /// </summary>
    private static bool IsSameDomain(string navigatingUrl, string currentUrl)
    {
        return GetDomainFromUrl(currentUrl) == GetDomainFromUrl(navigatingUrl);
    }
    private static string GetDomainFromUrl(string url)
    {
        Uri uri = new Uri(url);
        return uri.Host;
    }

    /// <summary>
    /// Blocks navigation only when offline, the app has no offline mode, and the route is not an
    /// offline page that has already loaded.
    /// </summary>
    public static bool IsOffLineNavigationDisabled(string appName, string appRoute, bool isInternetAvailable, IWebsiteExternalLinksPagesFactory pagesFactory)
    {
        return !isInternetAvailable && 
               !ApplicationRoutes.IsOffLineModeApplication(appName) && 
               !pagesFactory.IsOffLinePageAndAlreadyLoaded(appRoute);
    }

    /// <summary>
    /// Android only. When there is an app and an Android platform view, pinch zoom follows the
    /// app's EnableZoom flag; otherwise nothing changes.
    /// </summary>
    public static async void HandleZoomSettings(UserApplicationsDtoV2? currentApp, WebView webView)
    {
        if (currentApp is not null && webView.Handler?.PlatformView is Android.Webkit.WebView androidWebView)
        {
            if(!currentApp.EnableZoom)
            {
                androidWebView.DisablePinchZoom();
            }
            else
            {
                androidWebView.EnablePinchZoom();
            }
        }
    }

    /// <summary>
    /// Counts distinct routes after dropping auth, redirect, login, identity, blank, OIDC callback,
    /// external login and widget URLs; only "auth" is matched ignoring case. Example: ["a/home",
    /// "a/home", "a/login"] gives 1.
    /// </summary>
    public static int CountUniqueLinkWithoutAuthorization(List<string> routesList)
    {
        return routesList
            .Where(ri => !ri.ToLower().Contains("auth") 
                         && !ri.Contains("redirect") 
                         && !ri.Contains("login")
                         && !ri.Contains("identity")
                         && !ri.Contains("about:blank") 
                         && !ri.Contains("signin-oidc") 
                         && !ri.Contains("ExternalLoginCallback")
                         && !ri.Contains("widgets"))
            .Distinct()
            .Count();
    }

    /// <summary>
    /// True when there is any history, the page is Trip Info, the back entry is an authorization
    /// URL, and the current URL is not a PDF.
    /// </summary>
    public static bool IsNotAllowedGoBackInTripInfo(string backItemUrl, List<string> routesList, MainLayoutViewModel viewModel, string currentItemUrl)
    {
        return routesList.Any() &&
               viewModel.CurrentPageName == "Trip Info" && 
               HttpUrlUtilities.IsAuthorizationUrl(backItemUrl) && 
               !HttpUrlUtilities.IsPdfFileUrl(currentItemUrl);
    }
    
    /// <summary>
    /// Sequence pages on the member domain are never blocked. Otherwise back is blocked when either
    /// URL is an authorization URL, the two URLs are equal, or the back URL is a calendar page.
    /// </summary>
    public static bool IsTripInfoBackNavigationProhibited(string backItemUrl, string currentItemUrl)
    {
        return !currentItemUrl.Contains(".member-portal.example/sequence/") &&
               (HttpUrlUtilities.IsAuthorizationUrl(backItemUrl) || HttpUrlUtilities.IsAuthorizationUrl(currentItemUrl) || 
                currentItemUrl == backItemUrl || backItemUrl.Contains("member-portal.example/calendar"));
    }

    /// <summary>
    /// True on the Reserve page when the last back route is a login or OIDC sign-in page. The list
    /// must be non-empty in that case, because its last entry is dereferenced.
    /// </summary>
    public static bool IsReserveSignInPage(string currentPageName, List<string> backRoutesList)
    {
        return currentPageName == "Reserve" &&
               (backRoutesList.LastOrDefault()!.Contains(".member-portal.example/login") ||
                backRoutesList.LastOrDefault()!.Contains(".member-portal.example/signin-oidc"));
    }
}
