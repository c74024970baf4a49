/*
 * Drives MainLayoutViewModel and FeaturePopupsViewModel against a test HTTP server, with a real
 * DataSyncClient on a per-user offline database in a temporary folder and Fake proxies for
 * services the tests do not exercise. StartAsync builds the view model by reflection, so a new
 * constructor parameter needs only an entry in its list of real instances or falls back to a Fake.
 * The tests seed rows through the server's API, let the view models read them, then check the
 * menus built and the acknowledgements posted back.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.Tests.Sync;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Maui.ApplicationModel;

namespace DALVINOR.Inbox.Mobile.Tests.UI;

/// <summary>
/// The side menu and the dashboard from the user's applications (the API), their groups and the
/// user's own order (offline tables), and the tour of new features (its offline tables), against
/// the server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class MainLayoutViewModelTests(InboxServerFixture server) : IDisposable
{
    /// <summary>
    /// Every device folder and database of one test instance lives under this folder, which Dispose
    /// removes recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Kept as fields so a test can read the calls these proxies recorded, through Fake.Of, after
    /// the view model has used them.
    /// </summary>
    private readonly IMainPageNavigationWrapper _navigation = Fake<IMainPageNavigationWrapper>.Create();
    private readonly IWeakReferenceMessengerWrapper _messenger = Fake<IWeakReferenceMessengerWrapper>.Create();

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    private async Task<(MainLayoutViewModel ViewModel, HttpClient Server, DataSyncClient Sync)> StartAsync(string userId)
    {
        AndroidHost.Install(Path.Combine(_folder, "device"));
        string token = InboxServerFixture.TokenFor(userId, $"acc{userId}");
        // The token is valid for an hour, so neither the sync client nor the API client sees an
        // expired token during a test.
        var authorization = Fake<IAuthorizationService>.Create(new()
        {
            ["GetTokenInfo"] = _ => Task.FromResult(new AccessTokenInfo { AccessToken = token, UserId = userId, ExpiresAtUtc = DateTimeOffset.UtcNow.AddHours(1) })
        });
        // Property getters are answered under their "get_" name, so the connectivity check always
        // reports online.
        var online = Fake<IInternetStateProvider>.Create(new() { ["get_IsOnline"] = _ => true });
        var logger = Fake<ILogger>.Create();
        var preferences = new PreferencesService();
        // BASE_URL is static, so this value stays in place for everything that reads it after this
        // test.
        ApiConfiguration.BASE_URL = server.Url;
        var sync = new DataSyncClient(authorization, online, Fake<IDeviceInstallationService>.Create(), logger,
            Fake<IUserAccountService>.Create(), Fake<ISynchronizationService>.Create(),
            Fake<IUserProfileService>.Create(), preferences);
        // A database file per user id keeps offline rows of different users apart.
        await sync.InitializeOfflineClient(Path.Combine(_folder, $"{userId}.db"), []);
        var api = new InboxApiSpecClientService(server.Url, new HttpClient()) { AuthorizationService = authorization };

        // Each constructor parameter takes the first instance here whose type it accepts, so order
        // decides between two that could both fit; a parameter none fits gets a Fake with no
        // answers.
        object[] real =
        [
            sync, preferences, logger, online, _navigation, _messenger, new MAUIDeviceWrapper(),
            new UserApplicationsService(api, preferences, logger, online),
            Fake<IUserConfigurationService>.Create(new() { ["GetConfigurationFromLocalStore"] = _ => new UserConfiguration() }),
            Fake<IFileLoggerConfigurationService>.Create(new() { ["GetLoggerConfigurationFromLocalStoreAsync"] = _ => ValueTask.FromResult(new OnDeviceLogsConfig()) })
        ];
        // Single fails the test if MainLayoutViewModel gains a second public constructor, instead
        // of picking one silently.
        var constructor = typeof(MainLayoutViewModel).GetConstructors().Single();
        var viewModel = (MainLayoutViewModel)constructor.Invoke(constructor.GetParameters()
            .Select(parameter => real.FirstOrDefault(parameter.ParameterType.IsInstanceOfType)
                ?? typeof(Fake<>).MakeGenericType(parameter.ParameterType).GetMethod("Create")!.Invoke(null, [null]))
            .ToArray());

        // This client carries the same bearer token, so the rows it seeds belong to the user the
        // view model reads for.
        var http = new HttpClient { BaseAddress = new Uri(server.Url) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", token);
        return (viewModel, http, sync);
    }

    /// <summary>
    /// EnsureSuccessStatusCode makes a rejected seed row fail at once rather than show up later as
    /// a wrong menu.
    /// </summary>
    private static async Task AddAsync(HttpClient http, string table, object item) =>
        (await http.PostAsJsonAsync($"/api/v1.0/{table}", item)).EnsureSuccessStatusCode();

    /// <summary>
    /// Titles keep AllSortedNavMenuItems' order, so comparing them checks both which items are in a
    /// group and their order.
    /// </summary>
    private static IEnumerable<string> GroupTitles(MainLayoutViewModel viewModel, int group) =>
        viewModel.AllSortedNavMenuItems.Where(item => item.ItemCurrentGroup == group).Select(item => item.Title);

    [Fact]
    public async Task TheUsersOrderGroupsAndHiddenAppsShapeTheDashboardAndSideMenu()
    {
        var (viewModel, http, _) = await StartAsync("100001");
        await AddAsync(http, "applicationgroups", new { id = "5", name = "Training" });
        // App 3 takes custom order 1 in group 1, app 2 order 3 in group 1 but hidden, and app 5
        // moves into the new group 5.
        await AddAsync(http, "currentUser/applicationsorder", new { id = "o-3", applicationId = 3, customApplicationOrder = 1, customApplicationGroupId = 1, isHidden = false });
        await AddAsync(http, "currentUser/applicationsorder", new { id = "o-2", applicationId = 2, customApplicationOrder = 3, customApplicationGroupId = 1, isHidden = true });
        await AddAsync(http, "currentUser/applicationsorder", new { id = "o-5", applicationId = 5, customApplicationOrder = 1, customApplicationGroupId = 5, isHidden = false });

        await MainThread.InvokeOnMainThreadAsync(viewModel.InitializeAsync);
        // The menus are built in work it queued on the UI thread.
        await MainThread.InvokeOnMainThreadAsync(() => { });

        // The user's order within a group, moves between groups, and hidden apps kept in place.
        Assert.Equal(["Sentinel Admin", "Inbox", "Sentinel", "Reports/Debriefs"], GroupTitles(viewModel, 1));
        Assert.Equal(["Papyrus"], GroupTitles(viewModel, 2));
        Assert.Equal(["Pay Reference Chart"], GroupTitles(viewModel, 3));
        Assert.Equal(["Logbook"], GroupTitles(viewModel, 5));
        // The hidden app keeps its slot in group 1's sorted list and is only flagged, not removed.
        Assert.True(viewModel.AllSortedNavMenuItems.Single(item => item.Title == "Sentinel").IsHidden);

        // The dashboard and the APPS section show the visible apps of group 1 only.
        Assert.Equal(["Sentinel Admin", "Inbox", "Reports/Debriefs"], viewModel.DashboardItems.Select(item => item.Title));
        // The APPS section is the dashboard's visible apps with a Dashboard entry in front.
        Assert.Equal(["Dashboard", "Sentinel Admin", "Inbox", "Reports/Debriefs"], viewModel.AppsGroupItemsInBlazorSidebar.Select(item => item.Title));
        // Groups 2 and 3 are the website and external links; a group without a section of its own gets one after them.
        Assert.Equal(["DALVINOR Website", "External Links"], viewModel.WebsiteAndExternalLinksItems.Select(item => item.Title));
        Assert.Equal(["Logbook"], viewModel.NonSpecificAppGroupInBlazorSidebar.Select(item => item.Title));
        // Its app, tapped in the side menu (one item in both menus), asks the layout to open the app's address.
        await viewModel.SideMenuItemClickedAsync(viewModel.NonSpecificAppGroupInBlazorSidebar.Single());
        // Picks the one messenger call whose first argument is a NavigationRouteMessage; Single
        // fails if the tap sent none or several.
        var opened = (NavigationRouteMessage)Fake<IWeakReferenceMessengerWrapper>.Of(_messenger).Calls.Single(call => call.Args[0] is NavigationRouteMessage).Args[0];
        Assert.Equal(("Logbook", "https://logbook.example/"), (opened.NavMenuItem.Title, opened.NavMenuItem.Route));
        var sideMenu = viewModel.SidebarInWebViewItems.Select(item => item.Title).ToList();
        // Null titles are the separators closing each section; the first fourteen entries are the
        // app sections and the PERSONAL header, the rest its fixed entries.
        Assert.Equal(["APPS", "Dashboard", "Sentinel Admin", "Inbox", "Reports/Debriefs", null, "WEBSITE AND EXTERNAL LINKS", "DALVINOR Website", "External Links", null, "Training", "Logbook", null, "PERSONAL"], sideMenu.Take(14));
        Assert.Equal(["Profile", "About App", "Feedback", "FAQ", "Privacy policy", "Log Out"], sideMenu.Skip(14));

        // The app managing page lists hidden apps too, under their group's header.
        var managed = viewModel.ManageableAppItems.Select(item => item.Title).ToList();
        // Unlike the side menu, this list keeps the hidden app and gives the website and external
        // links separate headers, each section ending with a null-titled separator.
        Assert.Equal(["APPS", "Dashboard", "Sentinel Admin", "Inbox", "Sentinel", "Reports/Debriefs", null, "WEBSITE", "Papyrus", null, "EXTERNAL LINKS", "Pay Reference Chart", null, "Training", "Logbook", null], managed);
        // The hidden app's row shows the "eye_off" icon that marks it as hidden.
        Assert.Equal("eye_off", viewModel.ManageableAppItems.Single(item => item.Title == "Sentinel").ItemVisibilityIconSource);
    }

    [Fact]
    public async Task TheFeatureTourShowsTheUnreadTooltipsOnTheirPagesAndAcknowledgesThem()
    {
        // Same user as the other test; only the HTTP client and the sync client are needed here.
        var (_, http, sync) = await StartAsync("100001");
        var shown = new List<FeaturePopup>();
        // The fake records each popup passed to ShowFeaturePopup, so the test sees exactly what
        // the tour showed.
        var popups = Fake<IFeaturePopupsService>.Create(new() { ["ShowFeaturePopup"] = args => { shown.Add((FeaturePopup)args[0]); return Task.CompletedTask; } });
        var tour = new FeaturePopupsViewModel(sync, popups, Fake<IPreferencesService>.Create(), Fake<ILogger>.Create(), Fake<IServiceProvider>.Create());

        // Unread tooltips exist, but until the tour is offered and accepted none is shown, even on
        // its own page.
        await tour.InitializeViewModelAsync();
        Assert.True(tour.UserHasUnreadFeaturePopups);
        Assert.False(tour.IsNewFeaturesPopupShowing);
        await tour.ShowNextTooltipForCurrentPageAsync("/dashboard");
        Assert.Empty(shown);

        // Leaving the about page offers the tour; "Show me" shows the seed's one dashboard tooltip.
        tour.IsUserNavigatingFromAboutPage = true;
        // Setting the about-page flag alone is what makes the offer appear.
        Assert.True(tour.IsNewFeaturesPopupShowing);
        await tour.ShowFirstTooltipAsync();
        var popup = Assert.Single(shown);
        // The only tooltip carries the Finish button, and showing it clears all three flags
        // together.
        Assert.Equal(("/dashboard", FeaturePopupButtonType.Finish), (popup.PageRoute, popup.ButtonType));
        Assert.False(tour.UserHasUnreadFeaturePopups || tour.IsFeaturePopupsEnabled || tour.IsNewFeaturesPopupShowing);

        // The acknowledgement is read back through the API, proving the tour posted it for the
        // shown popup's id.
        var acknowledged = await http.GetFromJsonAsync<JsonObject>("/api/v1.0/currentUser/acknowledgedpopups");
        Assert.Equal(popup.Id, (string)Assert.Single(acknowledged!["items"]!.AsArray())!["featurePopupId"]!);
        // Initializing again reads that acknowledgement, so nothing counts as unread any more.
        await tour.InitializeViewModelAsync();
        Assert.False(tour.UserHasUnreadFeaturePopups);
    }
}
