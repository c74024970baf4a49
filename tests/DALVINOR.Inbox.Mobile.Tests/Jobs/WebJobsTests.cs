using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using Bunit;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
using DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;
using DALVINOR.Inbox.Mobile.UI.Pages.RES;
using DALVINOR.Inbox.Mobile.UI.Pages.SABRE;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Mopups.Services;
using MudPopoverProvider = MudBlazor.MudPopoverProvider;
using MudSnackbarProvider = MudBlazor.MudSnackbarProvider;

namespace DALVINOR.Inbox.Mobile.Tests.Jobs;

/// <summary>
/// The dashboard and side menu, managing apps, SABRE/RES passwords, web apps and links, contacts
/// and My Domicile Rep, and the about page: each from where the user starts it, in the app started
/// on the Android host stand-in and signed in against the server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class WebJobsTests(InboxServerFixture server)
{
    private AndroidDevice _device;
    private BlazorWebView _view;

    private T Get<T>() => _view.Services.GetRequiredService<T>();

    private MainLayoutViewModel Layout => Get<MainLayoutViewModel>();

    private static IReadOnlyList<Page> Modals => Application.Current.Windows[0].Page.Navigation.ModalStack;

    /// <summary>A fresh phone: the app started as its icon is tapped, then signed in as on /login.</summary>
    private async Task SignInAsync(string user = "100002", string password = "Inbox#2025")
    {
        // As in a new process, the sign-in settings are unset until the app assigns them.
        MsalConfiguration.USER_DOMAIN_NAME = MsalConfiguration.AUTHORITY = MsalConfiguration.CLIENT_ID = MsalConfiguration.SABRE_TASK_BASE_URL = null;
        _device = AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        _view = await AppStart.LaunchAsync(_device);
        string route = await MainThread.InvokeOnMainThreadAsync(() => Get<AuthorizationViewModel>().Authorize(user, password));
        await _view.RenderAsync(route);
    }

    private static async Task UntilAsync(Func<bool> condition)
    {
        for (int wait = 0; wait < 300 && !condition(); wait++)
        {
            await Task.Delay(50);
        }
        Assert.True(condition());
    }

    /// <summary>A tap on a tile of the dashboard (or a link) on the UI thread: it asks the layout to open the route.</summary>
    private static Task OpenAsync(string title, string route) => MainThread.InvokeOnMainThreadAsync(() =>
        WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails { Title = title, Route = route, NavigateToBlazorPageOnBackClick = true })));

    private async Task<T> TopModalAsync<T>() where T : Page
    {
        await UntilAsync(() => Modals.LastOrDefault() is T);
        return (T)Modals.Last();
    }

    private static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(owner)!;

    private static string Url(WebView webView) => (webView.Source as UrlWebViewSource)?.Url;

    /// <summary>A tap on a link in the web view: the platform asks the control before it navigates.</summary>
    private static Task TapLinkAsync(WebView webView, string url) => MainThread.InvokeOnMainThreadAsync(() =>
        ((IWebViewController)webView).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webView.Source, url)));

    private static Task ClickAsync(Element parent, string text) => MainThread.InvokeOnMainThreadAsync(() =>
        ((IButtonController)parent.GetVisualTreeDescendants().OfType<Button>().Single(button => button.Text == text)).SendClicked());

    private IReadOnlyList<Android.Content.Intent> IntentsSince(int count) => _device.StartedIntents.Skip(count).ToList();

    [Fact]
    public async Task TheDashboardAndSideMenuOpenTheirPagesAppsAndLinks()
    {
        await SignInAsync();
        string dashboard = await _view.RenderAsync("/dashboard");
        var tiles = await MainThread.InvokeOnMainThreadAsync(() => Layout.DashboardItems.Select(tile => tile.Title).ToList());
        Assert.All(tiles, title => Assert.Contains(title, dashboard));
        // The side menu offers managing the apps (website and external-links apps are visible).
        Assert.Contains("class=\"manage-apps-button \"", dashboard);
        // The menu of the app's MAUI pages lists the apps under APPS.
        Assert.Equal(tiles, await MainThread.InvokeOnMainThreadAsync(() =>
            Layout.SidebarInWebViewItems.SkipWhile(item => item.Title != "APPS").Skip(1).TakeWhile(item => item.ItemType == SideMenuItemType.MenuItem).Select(item => item.Title).Where(title => title != "Dashboard").ToList()));

        // A tile of a web app that takes the user's token opens it in the app's web view, signed in.
        await OpenAsync("Sentinel", "https://sentinel.example/");
        var webApp = Field<WebView>(await TopModalAsync<WebsitesPage>(), "WvWebApp");
        await UntilAsync(() => Url(webApp) != null);
        Assert.StartsWith("https://sentinel.example/authToken?accessToken=", Url(webApp));
        Assert.EndsWith("&redirectPath=https%3a%2f%2fsentinel.example%2f", Url(webApp));
        string token = Url(webApp).Split("accessToken=")[1].Split('&')[0];
        Assert.Equal("100002", new System.IdentityModel.Tokens.Jwt.JwtSecurityToken(token).Payload["apaempid"]);

        // From the web app's side menu: a page of the app closes the web app and shows the page.
        await Layout.SideMenuItemClickedAsync(Layout.SidebarInWebViewItems.Single(item => item.Title == "Profile"));
        await UntilAsync(() => Get<NavigationManager>().Uri.EndsWith("/profile") && Modals.Count == 0);
        Assert.Contains("Jordan Kim", await _view.RenderAsync());
        Assert.EndsWith("/profile", Get<NavigationManager>().Uri);

        // External Links lists the EXTERNAL LINKS group's apps; its app opens as its browser type says (external: the browser).
        await Layout.SideMenuItemClickedAsync(Layout.SidebarInWebViewItems.Single(item => item.Title == "External Links"));
        await UntilAsync(() => Get<NavigationManager>().Uri.EndsWith("/dalvinor-website-external-links"));
        string links = await _view.RenderAsync();
        Assert.Contains("Pay Reference Chart", links);
        Assert.DoesNotContain("Papyrus", links);
        int intents = _device.StartedIntents.Count;
        await OpenAsync("Pay Reference Chart", "https://www.association.example/pay-reference-chart");
        await UntilAsync(() => IntentsSince(intents).Any());
        var browser = IntentsSince(intents).Single();
        Assert.Equal((Android.Content.Intent.ActionView, "https://www.association.example/pay-reference-chart"), (browser.Action, browser.Data.ToString()));

        // The privacy policy opens as an external link; feedback is an e-mail to the team about the user.
        await Layout.SideMenuItemClickedAsync(Layout.SidebarInWebViewItems.Single(item => item.Title == "Privacy policy"));
        var privacy = Field<WebView>(await TopModalAsync<ExternalLinksPage>(), "wvWebApp");
        await UntilAsync(() => Url(privacy) == "https://www.association.example/Public-Pages/Privacy-Statement");
        intents = _device.StartedIntents.Count;
        await Layout.SideMenuItemClickedAsync(Layout.SidebarInWebViewItems.Single(item => item.Title == "Feedback"));
        await UntilAsync(() => IntentsSince(intents).Any());
        string mail = Uri.UnescapeDataString(IntentsSince(intents).Single().Data.ToString());
        Assert.StartsWith("mailto:feedback@member-portal.example?subject=DALVINOR Pilot feedback - Production&body=", mail);
        Assert.Contains("Name: Jordan Kim\r\nEmp Id: 100002\r\nApp Version: 2.10.0", mail);
    }

    [Fact]
    public async Task ManagingAppsSavesTheOrderMadeByDragAndDropAndResetRestoresTheDefault()
    {
        await SignInAsync();
        var navigation = Get<IMainPageNavigationWrapper>();
        await MainThread.InvokeOnMainThreadAsync(() => navigation.OpenPageAsync(new AppsManagingPage(Layout, navigation)));
        await UntilAsync(() => Layout.ManageableAppItems.Count > 0 && !Layout.IsSavingData);
        ManageableAppItemData Item(string title) => Layout.ManageableAppItems.Single(item => item.Title == title);

        // Sentinel Admin held and dropped on Inbox, Sentinel hidden, then saved.
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            Layout.ItemDragged.Execute(Item("Sentinel Admin"));
            Layout.ItemDraggedOver.Execute(Item("Inbox"));
            Layout.ItemDropped.Execute(Item("Inbox"));
            Layout.HideOrShowManageableApp.Execute(Item("Sentinel"));
            Layout.SaveManageableApps.Execute(null);
        });
        await UntilAsync(() => Modals.Count == 0 && !Layout.IsSavingData);
        Assert.Equal(["Sentinel Admin", "Inbox", "Reports/Debriefs"], await MainThread.InvokeOnMainThreadAsync(() => Layout.DashboardItems.Select(item => item.Title).ToList()));
        using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", (await Get<IAuthorizationService>().GetTokenInfo()).AccessToken);
        var saved = (await http.GetFromJsonAsync<JsonObject>("/api/v1.0/currentUser/applicationsorder"))!["items"]!.AsArray().ToDictionary(row => (int)row!["applicationId"]!);
        Assert.Equal((1, false), ((int)saved[3]!["customApplicationOrder"]!, (bool)saved[3]!["isHidden"]!));
        Assert.True((bool)saved[2]!["isHidden"]!);

        // A tap on "Set to default" (the row fades, then resets) drops the user's order on the server too.
        var page = new AppsManagingPage(Layout, navigation);
        await MainThread.InvokeOnMainThreadAsync(() => navigation.OpenPageAsync(page));
        var setToDefault = page.FindByName<View>("hslSetToDefault");
        await MainThread.InvokeOnMainThreadAsync(() => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(setToDefault.GestureRecognizers.OfType<TapGestureRecognizer>().Single(), [setToDefault, null]));
        await UntilAsync(() => Modals.Count == 0 && !Layout.IsSavingData);
        Assert.Equal(["Inbox", "Sentinel", "Sentinel Admin", "Reports/Debriefs"], Layout.DashboardItems.Select(item => item.Title));
        Assert.Empty((await http.GetFromJsonAsync<JsonObject>("/api/v1.0/currentUser/applicationsorder"))!["items"]!.AsArray());
    }

    [Fact]
    public async Task AnAppThatNeedsTheSabrePasswordAsksForItAndOpensOnceItIsVerified()
    {
        await SignInAsync();
        const string app = "https://schedule.example/sabre/trades";
        await OpenAsync("Trip Trades", app);
        await UntilAsync(() => Get<NavigationManager>().Uri.EndsWith("/sabre/False"));
        Assert.Equal(app, Layout.SabreRelatedAppRoute);

        using var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddFallbackServiceProvider(_view.Services);
        var page = context.Render(builder =>
        {
            builder.OpenComponent<MudPopoverProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<MudSnackbarProvider>(1);
            builder.CloseComponent();
            builder.OpenComponent<SabreCreds>(2);
            builder.CloseComponent();
        });
        async Task SaveAsync(string password)
        {
            page.Find("input[type=password]").Input(password);
            await page.Find("#save-button").ClickAsync(new());
        }

        // A wrong password is refused by TASC and not kept.
        await SaveAsync("Sabre#wrong");
        page.WaitForAssertion(() => Assert.Contains("Failed to verify your Sabre password", page.Markup), TimeSpan.FromSeconds(30));
        Assert.Null((await Get<IUserAccountService>().GetUserAccountAsync()).DecsPassword);

        // The right one is kept, and the app that asked for it opens.
        await SaveAsync("Sabre#2025");
        var webApp = Field<WebView>(await TopModalAsync<WebsitesPage>(), "WvWebApp");
        await UntilAsync(() => Url(webApp) == app);
        Assert.Equal("Sabre#2025", (await Get<IUserAccountService>().GetUserAccountAsync()).DecsPassword);
        Assert.Empty(Layout.SabreRelatedAppRoute);

        // The app reaching TASC's DECS sign-in: the page is checked for a warning, then the sign-in script is built for this user.
        WebViewHelpers.SumarryForLog = null;
        string decs = $"https://{DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks.ADFSLogin.TASC_OLD_URL}/Sabre/Decs.aspx";
        await MainThread.InvokeOnMainThreadAsync(() => ((IWebViewController)webApp).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webApp.Source, decs, WebNavigationResult.Success)));
        await UntilAsync(() => WebViewHelpers.SumarryForLog?.StartsWith("document.getElementById('cph_main_DecsUserIdTextBox').value = '100002';") == true);
    }

    [Fact]
    public async Task SabreAndResPasswordsAreCheckedAgainstTascAndDecsAndAChangedOneIsDropped()
    {
        await SignInAsync();
        // A web app reaching TASC's RES sign-in with no RES password kept asks to add one (as
        // WebsitesPage does once that page has loaded).
        await OpenAsync("Sentinel", "https://sentinel.example/");
        await TopModalAsync<WebsitesPage>();
        await MainThread.InvokeOnMainThreadAsync(() => Get<IPopupWrapper>().OpenPopupAsync(new MAUIConfirmationPopupRESPasswordSetup(Get<IPopupWrapper>(), Layout, string.Empty)));
        var popup = MopupService.Instance.PopupStack.Last();
        Assert.Equal(Layout.SideMenuItemFontSize, popup.GetVisualTreeDescendants().OfType<Button>().Single(button => button.Text == "Add account").FontSize);
        await ClickAsync(popup, "Add account");
        await UntilAsync(() => Get<NavigationManager>().Uri.EndsWith("/res/True") && Modals.Count == 0 && MopupService.Instance.PopupStack.Count == 0);

        var accounts = Get<IUserAccountService>();
        var res = Get<RESCredsViewModel>();
        await res.SaveRESCreds("Res#2025");
        Assert.Empty(res.ValidationErrorMessage);
        Assert.Equal("Res#2025", (await accounts.GetUserAccountAsync()).ResPassword);

        // Passwords changed elsewhere: the stored ones no longer pass and are dropped from the
        // account the checks store (read back, it may differ: a log sent meanwhile stores the
        // account as its token request read it); an expired Sabre password is told apart
        // (invalid_grant), which sends the user to set a new one.
        var account = await accounts.GetUserAccountAsync();
        account.DecsPassword = "Sabre#old";
        account.ResPassword = "Res#old";
        await accounts.SetUserAccountAsync(account);
        var sabre = Get<SabreCredsViewModel>();
        Assert.False(await sabre.ValidateExistingSabreCredsAsync(account));
        Assert.Equal("invalid_grant", sabre.SabreResVerificationInfo.Error);
        Assert.False(await res.ValidateExistingRESCredsAsync(account));
        Assert.Equal((null, null), (account.DecsPassword, account.ResPassword));

        // DECS: a wrong password gives the API's message and no encrypted copy.
        var decs = Get<ISabreDecResService>();
        Assert.Equal("Invalid DECS password.", await decs.DecsLoginAsync("Sabre#old"));
        Assert.Null(await SecureStorage.Default.GetAsync("sabre-pass"));
    }

    [Fact]
    public async Task AWebAppOpensPdfsDownloadsThemDialsPhonesOpensOtherSitesAndStoresTheSabrePasswordItSends()
    {
        await SignInAsync();
        await OpenAsync("Sentinel", "https://sentinel.example/");
        var page = await TopModalAsync<WebsitesPage>();
        var webApp = Field<WebView>(page, "WvWebApp");
        await UntilAsync(() => Url(webApp) != null);

        // A PDF link: downloaded with the web view's cookies and shown in the app's PDF viewer.
        await using var site = WebApplication.Create();
        site.Urls.Add("http://127.0.0.1:0");
        site.MapGet("/docs/guide.pdf", (HttpContext http) => http.Request.Cookies["session"] == "s1"
            ? Results.File(Path.Combine(AppContext.BaseDirectory, "documents/Safety/fatigue-guide.pdf"), "application/pdf")
            : Results.Unauthorized());
        await site.StartAsync();
        string pdf = site.Urls.Single() + "/docs/guide.pdf";
        Android.Webkit.CookieManager.Instance.SetCookie(pdf, "session=s1");
        await TapLinkAsync(webApp, pdf);
        await UntilAsync(() => Url(webApp)?.StartsWith("file:///android_asset/pdfjs/web/viewer.html?file=file://") == true);
        string local = Url(webApp).Split("file://").Last();
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "documents/Safety/fatigue-guide.pdf")), File.ReadAllBytes(local));

        // Download: confirmed in the popup, saved where the user picks.
        var saver = (FileSaver)FileSaver.Default;
        saver.Folder = Directory.CreateTempSubdirectory().FullName;
        await MainThread.InvokeOnMainThreadAsync(() => ((IButtonController)Field<ImageButton>(page, "DownloadButton")).SendClicked());
        await UntilAsync(() => Popup.OpenPopups.LastOrDefault() is DownloadConfirmationPopup);
        await MainThread.InvokeOnMainThreadAsync(() => Popup.OpenPopups.Last().Close(true));
        await UntilAsync(() => File.Exists(Path.Combine(saver.Folder, "guide.pdf")));

        // A base64 download on a page with no file name to read: the UI thread goes on.
        await TapLinkAsync(webApp, "https://sentinel.org/download/data:video/mpeg;base64,SGVsbG8=");
        await UntilAsync(() => _device.IsIdle);
        Assert.Empty(_device.UiThreadExceptions);

        int intents = _device.StartedIntents.Count;
        await TapLinkAsync(webApp, "tel:555-010-0200");
        await UntilAsync(() => IntentsSince(intents).Any());
        Assert.Equal(("android.intent.action.DIAL", "tel:555-010-0200"), (IntentsSince(intents)[0].Action, IntentsSince(intents)[0].Data.ToString()));

        // A site of another host opens over the app as an external link.
        await TapLinkAsync(webApp, "https://www.flightaware.com/live/");
        var external = Field<WebView>(await TopModalAsync<ExternalLinksPage>(), "wvWebApp");
        await UntilAsync(() => Url(external) == "https://www.flightaware.com/live/");

        // A web app hands over the Sabre password it encrypted through DECS: the app decrypts and keeps it.
        Assert.Null(await Get<ISabreDecResService>().DecsLoginAsync("Sabre#2025"));
        string encrypted = await SecureStorage.Default.GetAsync("sabre-pass");
        await TapLinkAsync(webApp, "apaapp:/storeSabrePassword/?pass=" + encrypted);
        await UntilAsync(() => Get<IUserAccountService>().GetUserAccountAsync().Result.DecsPassword == "Sabre#2025");
    }

    [Fact]
    public async Task ReportsAndDebriefsListTheUsersReportsAndOpenThem()
    {
        await SignInAsync();
        await OpenAsync("Reports/Debriefs", "/ReportsDebriefs");
        var reports = (ReportsAndDebriefsViewModel)(await TopModalAsync<ReportsAndDebriefsPage>()).BindingContext;
        await UntilAsync(() => reports.Tools.Count > 0);
        var report = Assert.Single(reports.Tools);
        Assert.Equal(("Fatigue Report", "https://debriefs.crewunion.example/fatigue"), (report.Title, report.Route));

        await MainThread.InvokeOnMainThreadAsync(() => reports.NavigateToCommand.Execute(report));
        var webApp = Field<WebView>(await TopModalAsync<WebsitesPage>(), "WvWebApp");
        await UntilAsync(() => Url(webApp) == "https://debriefs.crewunion.example/fatigue");
    }

    [Fact]
    public async Task MyDomicileRepShowsTheRepOfTheUsersBaseAndLeadsToTheContactListKeptForOfflineUse()
    {
        await SignInAsync();
        _ = MainThread.InvokeOnMainThreadAsync(Get<INativePopupService>().ShowMyDomicileRep);
        await UntilAsync(() => Popup.OpenPopups.LastOrDefault()?.BindingContext is MyDomicileRepViewModel { ShowPopup: true });
        var rep = (MyDomicileRepViewModel)Popup.OpenPopups.Last().BindingContext;
        Assert.Equal("DFW", rep.DomicileAbbreviation);
        Assert.Equal("Domicile Rep Dana Li", Assert.Single(rep.ContactItems).TitleAndFullName);
        Assert.Equal("Accident Hotline", Assert.Single(rep.HotlineItems).Title);
        // The accident hotline's title is in the error colour; its description shows.
        var hotline = Popup.OpenPopups.Last().GetVisualTreeDescendants().OfType<Label>().ToList();
        Assert.Equal(Application.Current.Resources["TextErrorColor"], hotline.Single(label => label.Text == "Accident Hotline").TextColor);
        Assert.True(hotline.Single(label => label.Text == rep.HotlineItems[0].Description).IsVisible);
        int intents = _device.StartedIntents.Count;
        rep.DialPhoneNumberCommand.Execute(rep.ContactItems[0].OfficialPhone);
        Assert.Equal("tel:555-010-0401", IntentsSince(intents).Single().Data.ToString());

        await MainThread.InvokeOnMainThreadAsync(() => rep.NavigateToContactListCommand.Execute(null));
        var contacts = (ContactListViewModel)((NavigationPage)(await TopModalAsync<ContactListFlyoutPage>()).Detail).RootPage.BindingContext;
        await UntilAsync(() => contacts.ContactExpanders?.Count > 0 && !contacts.IsBusy);
        Assert.Equal(["NATIONAL HQ", "New York", "Dallas/Fort Worth"], contacts.ContactExpanders.Select(group => group.Title));
        Assert.Equal(["Accident Hotline", "Crew Scheduling"], contacts.HotlineItems.Select(hotline => hotline.Title));

        // Offline, the contact list comes from what the last load stored.
        _device.SetOnline(false);
        await Get<IInternetStateProvider>().InvalidateOnlineStateAsync();
        var offline = Get<ContactListViewModel>();
        await offline.PrepareContactListAsync();
        Assert.Equal(["NATIONAL HQ", "New York", "Dallas/Fort Worth"], offline.ContactExpanders.Select(group => group.Title));
        Assert.Equal(2, offline.HotlineItems.Count);
    }

    [Fact]
    public async Task TheAboutPageListsTheReleaseNotesUpToTheAppsVersion()
    {
        await SignInAsync();
        string about = await _view.RenderAsync("/about");
        Assert.Contains("About version 2.10.0", about);
        Assert.Contains("About version 2.9.0", about);
        Assert.DoesNotContain("About version 3.0.0", about);
    }
}
