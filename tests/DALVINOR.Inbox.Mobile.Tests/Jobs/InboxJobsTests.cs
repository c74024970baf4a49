/*
 * Drives the inbox end to end: most tests seed notifications through the server's admin endpoint,
 * sign in on a freshly installed device, then work the pages in bUnit or through the app's view
 * models. AddAsync records every id it posts in _added, and DisposeAsync deletes those ids so the
 * shared user's inbox holds only what other tests expect. Server-side results are read from the
 * state file anew on each access, and the app writes asynchronously, so checks on them are polled
 * with Until rather than asserted once. The last test uses only the push action service, fakes and
 * the default messenger.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using Bunit;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.Tests.Sync;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;
using DALVINOR.Inbox.Mobile.UI.Pages.NotificationDetails;
using DALVINOR.Inbox.Mobile.UI.Pages.Notifications;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Firebase.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.Tests.Jobs;

/// <summary>
/// The inbox, its notifications' details, bulk operations, push notifications, offline sync and
/// logging, from where the user starts them in the app that MainApplication starts on the Android
/// host stand-in, signed in as 100002 against the server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class InboxJobsTests(InboxServerFixture server) : IAsyncLifetime
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this list holds only the ids the current test
    /// posted.
    /// </summary>
    private readonly List<string> _added = [];

    /// <summary>
    /// There is nothing to prepare; the class implements IAsyncLifetime for the cleanup in
    /// DisposeAsync.
    /// </summary>
    public Task InitializeAsync() => Task.CompletedTask;

    /// <summary>Other tests read 100002's inbox too: the notifications a test added are deleted after it.</summary>
    public async Task DisposeAsync()
    {
        using var client = Client();
        foreach (string id in _added)
        {
            // The response is not checked, so a row the test already deleted through the app (such
            // as l-3) does not fail the cleanup.
            await client.DeleteAsync($"/api/v1.0/currentUser/notifications/{id}");
        }
    }

    private static HttpClient Client()
    {
        // The base address comes from INBOX_SERVER_URL; if that variable is unset, the Uri
        // constructor throws on null before any request is sent.
        var client = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("INBOX_SERVER_URL")) };
        // Every request, including the admin posts, carries the fixture's token for user 100002.
        client.DefaultRequestHeaders.Authorization = new("Bearer", InboxServerFixture.TokenFor("100002", "jkim"));
        return client;
    }

    /// <summary>The app started on a new phone and signed in through the sign-in page's view model; the dashboard shown.</summary>
    private static async Task<(AndroidDevice Device, BlazorWebView View)> SignInAsync()
    {
        // A new temporary folder gives each call a device with no local data, so every sign-in
        // starts from an empty offline store.
        var device = AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        var view = await AppStart.LaunchAsync(device);
        await view.RenderAsync();
        // Authorize must run on the main thread and returns the route to show next; a successful
        // sign-in returns "/dashboard".
        Assert.Equal("/dashboard", await MainThread.InvokeOnMainThreadAsync(() => view.Services.GetRequiredService<AuthorizationViewModel>().Authorize("100002", "Inbox#2025")));
        await view.RenderAsync("/dashboard");
        return (device, view);
    }

    /// <summary>A page of the app rendered in bUnit (for clicks) with the app's services.</summary>
    private static IRenderedComponent<TPage> Render<TPage>(BlazorWebView view, BunitContext context, Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
    {
        // In loose mode, JS interop calls the test did not set up return defaults instead of
        // failing the render.
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Anything not registered in the bUnit context is resolved from the app's container, so
        // the page shares its view models with the running app.
        context.Services.AddFallbackServiceProvider(view.Services);
        // The popover provider gives the Mud popovers and dialogs the page opens somewhere to
        // render, such as the Delete confirmation.
        context.Render<MudPopoverProvider>();
        // A null builder is replaced by one that adds no parameters.
        return context.Render(parameters ?? (_ => { }));
    }

    /// <summary>Notifications added to 100002's inbox on the server, the i-th i milliseconds old (newer than other tests' ones).</summary>
    private async Task AddAsync(string prefix, int count, Func<int, JsonObject, JsonObject> shape = null)
    {
        using var admin = Client();
        // One timestamp for the whole batch: row i is i ms older, so prefix-0 is the newest. With
        // 16 rows, a newest-first list shows -0 to -14 on its first 15-card page and -15 on the
        // next.
        var now = DateTime.UtcNow;
        for (int i = 0; i < count; i++)
        {
            // By default a row is unread, unflagged, priority 0 and in cat-ops. Its body is a JSON
            // string with one paragraph, "Body of {id}", which the details checks look for. If
            // shape returns null, this default row is posted.
            var row = new JsonObject
            {
                ["id"] = $"{prefix}-{i}", ["userId"] = "100002", ["subject"] = $"Subject {prefix}-{i}", ["priority"] = 0,
                ["whenReceived"] = now.AddMilliseconds(-i), ["isRead"] = false, ["isFlagged"] = false, ["notificationCategoryId"] = "cat-ops",
                ["body"] = $"{{\"msgbody\": {{\"elements\": [{{\"type\": \"paragraph\", \"display\": \"Body of {prefix}-{i}\"}}]}}}}"
            };
            (await admin.PostAsJsonAsync("/admin/notifications", shape?.Invoke(i, row) ?? row)).EnsureSuccessStatusCode();
            // An id is recorded only after its post succeeded, so cleanup deletes only rows that
            // were created.
            _added.Add($"{prefix}-{i}");
        }
    }

    /// <summary>
    /// Each access reads and parses the file again, so every Row or Records call sees the last
    /// state the server saved.
    /// </summary>
    private JsonNode State => JsonNode.Parse(File.ReadAllText(server.StateFile));

    /// <summary>A notification as the server holds it.</summary>
    private JsonNode Row(string id) => State["Tables"]["notifications"].AsArray().Select(row => row["Item"]).Single(item => (string)item["id"] == id);

    /// <summary>What the server kept of one kind (installations, logs...) for 100002.</summary>
    private IEnumerable<JsonNode> Records(string kind) =>
        State["Records"][kind]?.AsArray().Where(row => (string)row["Owner"] == "100002").Select(row => row["Item"]) ?? [];

    private static async Task Until(Func<Task<bool>> condition, string what)
    {
        // The condition is checked before each 100 ms pause, so the wait ends as soon as it holds.
        for (var start = DateTime.UtcNow; !await condition(); await Task.Delay(100))
        {
            // This check runs only while the condition is false, and it fails with the description
            // once 40 seconds have passed.
            Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(40), $"Waited in vain for: {what}");
        }
    }

    /// <summary>
    /// Synchronous conditions are wrapped so both overloads share the same polling and timeout.
    /// </summary>
    private static Task Until(Func<bool> condition, string what) => Until(() => Task.FromResult(condition()), what);

    [Fact]
    public async Task TheInboxListPagesFiltersAndChangesNotificationsOnTheServerWithTheUnreadBadge()
    {
        // Flagged rows are l-0, l-4, l-8 and l-12 (i % 4 == 0), and important ones are l-1, l-5,
        // l-9 and l-13 (i % 4 == 1), so neither filter's rows appear under the other.
        await AddAsync("l", 16, (i, row) => { row["isFlagged"] = i % 4 == 0; row["priority"] = i % 4 == 1 ? 1 : 0; return row; });
        var (device, view) = await SignInAsync();
        var viewModel = view.Services.GetRequiredService<NotificationListViewModel>();
        using var context = new BunitContext();
        var page = Render<NotificationList>(view, context);

        // The unseen important notifications are announced; Review, under the Flagged chip (as many
        // as the important ones), shows the unread important ones.
        page.WaitForAssertion(() => Assert.Contains("new important notification", page.Markup), TimeSpan.FromSeconds(30));
        await page.Find("#flagged-filter").ClickAsync(new());
        // l-1 is important but not flagged, so it leaves the list once the Flagged chip applies.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-1")));
        await page.FindAll("button").Single(button => button.TextContent.Trim() == "Review").ClickAsync(new());
        // l-4 is flagged but not important, so Review hides it, while l-5 stays because it is
        // important and unread.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-4")));
        Assert.NotEmpty(page.FindAll("#notification-l-5"));
        // The filters are cleared so the paging below counts every notification.
        await page.Find("#clear-filters-button").ClickAsync(new());

        // The first page, then the next one when the end of the list scrolls into view.
        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".notification-card").Count), TimeSpan.FromSeconds(30));
        // The scroll component's handler is called directly, as its observer would call it when
        // the end of the list comes into view.
        await page.InvokeAsync(page.FindComponent<InfiniteScroll>().Instance.OnObservableTargetReachedAsync);
        // The second page may be partial. With 40 matching notifications 30 cards show; with 20,
        // all 20 show.
        page.WaitForAssertion(() => Assert.Equal(Math.Min(30, viewModel.TotalNotificationsByFilter), page.FindAll(".notification-card").Count));
        Assert.True(viewModel.TotalNotificationsByFilter > 15);
        // The badge text must equal the view model's unread count.
        Assert.Equal(viewModel.CountOfUnreadNotifications.ToString(), page.Find("#counter").TextContent.Trim());

        // The Flagged chip shows the flagged ones only; Clear Filters shows all again.
        await page.Find("#flagged-filter").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-1")));
        // Under the Flagged chip, every card shown must have the selected flag icon.
        Assert.All(page.FindAll(".notification-card"), card => Assert.NotNull(card.QuerySelector("#flag-icon-selected")));
        Assert.NotEmpty(page.FindAll("#notification-l-4"));
        await page.Find("#clear-filters-button").ClickAsync(new());
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("#notification-l-1")));

        // Read, flag and delete from a card reach the server; the badge follows the unread count.
        long unread = viewModel.CountOfUnreadNotifications;
        // The icon click only starts the update; the server row is polled until it shows the
        // change.
        await page.WaitForElement("#notification-l-1 #read-icon").ClickAsync(new());
        await Until(() => (bool)Row("l-1")["isRead"], "l-1 read on the server");
        page.WaitForAssertion(() => Assert.Equal((unread - 1).ToString(), page.Find("#counter").TextContent.Trim()));
        // The device's app icon badge drops along with the on-page counter.
        Assert.Equal(unread - 1, device.BadgeCount);
        await page.WaitForElement("#notification-l-2 #flag-icon").ClickAsync(new());
        await Until(() => (bool)Row("l-2")["isFlagged"], "l-2 flagged on the server");
        await page.WaitForElement("#notification-l-3 #delete-icon").ClickAsync(new());
        // The card's delete opens a confirmation, and only its Delete button sends the delete;
        // Single fails if two such buttons are rendered.
        await page.FindAll("button").Single(button => button.TextContent.Trim() == "Delete").ClickAsync(new());
        // The server marks the row deleted instead of removing it, so Row still finds l-3.
        await Until(() => (bool)Row("l-3")["deleted"], "l-3 deleted on the server");
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-3")));
    }

    [Fact]
    public async Task OpeningANotificationMarksItReadAndNextAndPreviousOpenItsNeighboursBeyondTheLoadedPage()
    {
        // Sixteen rows put d-15 just past the first page of 15 cards.
        await AddAsync("d", 16);
        var (_, view) = await SignInAsync();
        var viewModel = view.Services.GetRequiredService<NotificationListViewModel>();
        using var context = new BunitContext();
        var list = Render<NotificationList>(view, context);
        list.WaitForAssertion(() => Assert.Equal(15, list.FindAll(".notification-card").Count), TimeSpan.FromSeconds(30));

        // The last notification of the first page: its next one is on the page not loaded yet.
        Assert.Equal("d-14", viewModel.NotificationsList[14].Id);
        // The details page is rendered directly with the id, as its route would supply it.
        var details = context.Render<NotificationDetails>(parameters => parameters.Add(page => page.SelectedNotificationId, "d-14"));
        await Until(() => (bool)Row("d-14")["isRead"], "d-14 read on the server once opened");
        // d-15 is a neighbour even though only d-0 to d-14 are loaded in the list.
        details.WaitForAssertion(() => Assert.Equal(["d-13", "d-15"], details.Instance.NeighborNotifications), TimeSpan.FromSeconds(30));
        Assert.Contains("Body of d-14", details.Markup);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        await details.Find("#next-button").ClickAsync(new());
        details.WaitForAssertion(() => Assert.EndsWith("/notification-list/d-15", navigation.Uri));
        // The rendered component still shows d-14, so Previous leads to d-13 and not back to d-14.
        await details.Find("#prev-button").ClickAsync(new());
        details.WaitForAssertion(() => Assert.EndsWith("/notification-list/d-13", navigation.Uri));
    }

    [Fact]
    public async Task SelectedNotificationsAreReadAndDeletedInBulkAndSelectAllUnderAFilterReadsEveryMatchingOne()
    {
        // Odd-numbered rows are flagged: 20 flagged and 20 unflagged.
        await AddAsync("b", 40, (i, row) => { row["isFlagged"] = i % 2 == 1; return row; });
        var (_, view) = await SignInAsync();
        using var context = new BunitContext();
        var page = Render<NotificationList>(view, context);
        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".notification-card").Count), TimeSpan.FromSeconds(30));

        // A long press selects a notification and starts selection; taps then add others.
        async Task SelectAsync(string first, params string[] more)
        {
            // Pointer down followed by a 600 ms hold counts as a long press; nothing releases it
            // before the taps.
            await page.WaitForElement($"#notification-{first}").PointerDownAsync(new());
            await Task.Delay(600);
            foreach (string id in more.Prepend(first))
            {
                await page.WaitForElement($"#notification-{id}").ClickAsync(new());
            }
            // The count shown must be one for each id passed in, the first included.
            page.WaitForAssertion(() => Assert.Equal((more.Length + 1).ToString(), page.Find("#selected-notifications-text").TextContent.Trim()));
        }

        await SelectAsync("b-0", "b-2");
        await page.Find("#bulk-read-button").ClickAsync(new());
        await Until(() => (bool)Row("b-0")["isRead"] && (bool)Row("b-2")["isRead"], "b-0 and b-2 read on the server");
        // b-4 was not selected, so it must still be unread.
        Assert.False((bool)Row("b-4")["isRead"]);

        // The bulk read ends selection mode, which must happen before a new long press starts
        // another selection.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#selected-notifications-text")));
        await SelectAsync("b-4", "b-6");
        await page.Find("#bulk-delete-button").ClickAsync(new());
        await page.FindAll("button").Single(button => button.TextContent.Trim() == "Delete").ClickAsync(new());
        await Until(() => (bool)Row("b-4")["deleted"] && (bool)Row("b-6")["deleted"], "b-4 and b-6 deleted on the server");

        // Under the Flagged chip, Select All and read send the filter: flagged ones beyond the
        // loaded page are read too, the others stay unread.
        await page.Find("#flagged-filter").ClickAsync(new());
        // b-8 is unflagged, so its absence shows the filter is applied.
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-b-8")));
        // b-1 is flagged, so it can start the selection under the filter.
        await SelectAsync("b-1");
        await page.Find("#select-all").ClickAsync(new());
        page.WaitForAssertion(() => Assert.NotEqual("1", page.Find("#selected-notifications-text").TextContent.Trim()));
        await page.Find("#bulk-read-button").ClickAsync(new());
        // Under the filter, flagged rows run b-1, b-3 … b-39, newest first, so b-39 is the 20th
        // and lies beyond the 15 loaded.
        await Until(() => (bool)Row("b-39")["isRead"], "b-39, flagged and not loaded, read on the server");
        // b-8 does not match the filter, so the bulk read must leave it unread.
        Assert.False((bool)Row("b-8")["isRead"]);
    }

    [Fact]
    public async Task ThePhoneIsRegisteredAndAPushIsShownLoggedAndPulledAndOpensItsNotificationWhenTapped()
    {
        var (device, view) = await SignInAsync();
        // This is the app's local store client, used to see whether the app pulled a notification.
        var sync = view.Services.GetRequiredService<IDataSyncClient>();

        // The sign-in registered this phone with its FCM token; a new token updates it.
        JsonNode Installation() => Records("installations").Single(item => (string)item["installationId"] == device.AndroidId);
        // The installation is matched by Android id, and it stores the device's FCM token as
        // pushChannel.
        Assert.Equal(device.FcmToken, (string)Installation()["pushChannel"]);
        // The token callback is called directly, as Firebase Messaging would call it when the
        // token is refreshed.
        new PushNotificationFirebaseMessagingService().OnNewToken("refreshed-token");
        await Until(() => (string)Installation()["pushChannel"] == "refreshed-token", "the new token on the server");

        await AddAsync("p", 1);
        // This push carries an open-details action, a title and a body. It is expected to be
        // shown, to trigger a pull of p-0 and to be logged on the server.
        await device.ReceivePushAsync(new RemoteMessage(new Dictionary<string, string>
        {
            ["action"] = "openNotificationDetails", ["notificationId"] = "p-0", ["android_channel_id"] = "click", ["badge"] = "3", ["title"] = "Subject p-0", ["body"] = "Body of p-0"
        }));
        await Until(async () => await sync.GetNotificationByIdAsync("p-0") != null, "p-0 pulled on the push");
        await Until(() => Records("pushNotificationLogs").Any(log => (string)log["notificationId"] == "p-0" && (string)log["installationId"] == device.AndroidId), "the push logged on the server");
        // Exactly one active system notification may have that title.
        var shown = device.NotificationManager.ActiveNotifications.Values.Single(notification => notification.ContentTitle == "Subject p-0");
        Assert.Equal("Body of p-0", shown.ContentText);

        // A silent push (three keys) refreshes the inbox without showing anything.
        await AddAsync("s", 1);
        // With no title or body, this push must only refresh the inbox.
        await device.ReceivePushAsync(new RemoteMessage(new Dictionary<string, string> { ["action"] = "refreshNotificationsList", ["installationId"] = device.AndroidId, ["badge"] = "4" }));
        await Until(async () => await sync.GetNotificationByIdAsync("s-0") != null, "s-0 pulled on the silent push");
        Assert.DoesNotContain(device.NotificationManager.ActiveNotifications.Values, notification => notification.ContentTitle == "Subject s-0");

        // Tapped, the notification opens its page, which marks it read.
        shown.ContentIntent.Send();
        // This is the app's own NavigationManager, not the bUnit one used in other tests.
        var navigation = view.Services.GetRequiredService<NavigationManager>();
        await Until(() => navigation.Uri.EndsWith("/notification-list/p-0"), "the notification page opened");
        // RenderAsync returns the markup of the page currently shown.
        Assert.Contains("Body of p-0", await view.RenderAsync());
        await Until(() => (bool)Row("p-0")["isRead"], "p-0 read on the server");
    }

    [Fact]
    public async Task AResumePullsTheInboxAndAChangeMadeOfflineIsPushedOnceThePhoneIsBackOnline()
    {
        var (device, view) = await SignInAsync();
        var sync = view.Services.GetRequiredService<IDataSyncClient>();
        async Task ResumeAsync()
        {
            // The app is first allowed to finish any earlier work, so the background and
            // foreground moves make a clean resume.
            await Until(() => device.IsIdle, "the app idle");
            await device.MoveToBackgroundAsync();
            await device.BringToForegroundAsync();
        }

        await AddAsync("o", 1);
        await ResumeAsync();
        // Only the resume brings o-0 into the local store; no push is sent.
        await Until(async () => await sync.GetNotificationByIdAsync("o-0") != null, "o-0 pulled on resume");

        // Resumed offline, the app finds the server unreachable; a card's read is kept locally.
        device.SetOnline(false);
        await ResumeAsync();
        // The offline resume must finish before the local store is read, or the state below could
        // change under the test.
        await Until(() => device.IsIdle, "the resume done");
        var notification = await sync.GetNotificationByIdAsync("o-0");
        long unread = await sync.GetUnreadNotificationsCountAsync();
        // The flag is set on the local object first; the handler then applies that state.
        notification.IsRead = true;
        await view.Services.GetRequiredService<NotificationListViewModel>().OnReadUnreadNotificationAsync(notification);
        // The unread count drops locally at once while the server row stays unread.
        Assert.Equal(unread - 1, await sync.GetUnreadNotificationsCountAsync());
        Assert.False((bool)Row("o-0")["isRead"]);
        Assert.True(sync.GetPendingOperations() > 0);

        // Going online alone must flush the queued read; no resume or other call follows.
        device.SetOnline(true);
        await Until(() => (bool)Row("o-0")["isRead"], "the offline read pushed once back online");
        // The server is told the phone came online apart from the push, in no set order with it.
        await Until(() => Records("installations").Single(item => (string)item["installationId"] == device.AndroidId)["becameOnlineAt"] != null, "the phone reported online");
    }

    [Fact]
    public async Task LogsGoToTheApiAndToTheFileUnderTheDataFolderThatTheServerTurnsOn()
    {
        // Only the first install's data folder is used: installing again on it starts the app with
        // the earlier sign-in kept.
        var (first, _) = await SignInAsync();
        // Started again signed in: MainActivity pulls the on-device logs configuration and sets up the file.
        var view = await AppStart.LaunchAsync(AndroidHost.Install(first.DataFolder));
        view.Services.GetRequiredService<ILogger>().LogWarning("Inbox log check");
        await Until(() => Records("logs").Any(log => (string)log["message"] == "Inbox log check" && (string)log["level"] == "Warning"), "the log on the server");
        // The log file sits at files/logs.txt under the device's data folder.
        Assert.Contains("Inbox log check", File.ReadAllText(Path.Combine(first.DataFolder, "files", "logs.txt")));
    }

    [Fact]
    public async Task APushTappedBeforeTheOfflineStoreIsReadyReachesTheAppOnceItIs()
    {
        // Both dependencies are fakes, so no app or device is started for this test.
        var preferences = Fake<IPreferencesService>.Create();
        var service = new PushNotificationActionService(preferences, Fake<IDataSyncClient>.Create());
        var received = new List<object>();
        var recipient = new object();
        // The default messenger is shared process-wide, so one recipient holds both handlers and
        // is unregistered before the assertions.
        WeakReferenceMessenger.Default.Register<PushNotificationClickedMessage>(recipient, (_, message) => received.Add(message));
        WeakReferenceMessenger.Default.Register<RefreshInboxNotificationsListMessage>(recipient, (_, message) => received.Add(message));

        await service.TriggerActionAsync(new PushDetails { PushAction = "openNotificationDetails", NotificationId = "n-7" });
        await service.RefreshNotificationsAsync();
        // Until the store reports it is initialized, neither the tap nor the refresh sends a
        // message.
        Assert.Empty(received);
        // The tapped notification's id is saved through the preferences service's SetToDefault, as
        // its second argument.
        Assert.Contains(Fake<IPreferencesService>.Of(preferences).Calls, call => call.Name == "SetToDefault" && (string)call.Args[1] == "n-7");

        // The initialized message releases the held actions in the order they were requested: the
        // click first, then the refresh.
        WeakReferenceMessenger.Default.Send(new DataSyncClientInitializedMessage());
        WeakReferenceMessenger.Default.UnregisterAll(recipient);
        Assert.Collection(received, message => Assert.IsType<PushNotificationClickedMessage>(message), message => Assert.IsType<RefreshInboxNotificationsListMessage>(message));
    }
}
