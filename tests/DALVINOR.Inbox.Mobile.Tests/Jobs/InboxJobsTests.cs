using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using Bunit;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.Notifications;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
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
public class InboxJobsTests(InboxServerFixture server)
{
    /// <summary>The app started on a new phone and signed in through the sign-in page's view model; the dashboard shown.</summary>
    private static async Task<(AndroidDevice Device, BlazorWebView View)> SignInAsync()
    {
        var device = AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        var view = await AppStart.LaunchAsync(device);
        await view.RenderAsync();
        Assert.Equal("/dashboard", await MainThread.InvokeOnMainThreadAsync(() => view.Services.GetRequiredService<AuthorizationViewModel>().Authorize("100002", "Inbox#2025")));
        await view.RenderAsync("/dashboard");
        return (device, view);
    }

    /// <summary>A page of the app rendered in bUnit (for clicks) with the app's services.</summary>
    private static IRenderedComponent<TPage> Render<TPage>(BlazorWebView view, BunitContext context, Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent
    {
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddFallbackServiceProvider(view.Services);
        context.Render<MudPopoverProvider>();
        return context.Render(parameters ?? (_ => { }));
    }

    /// <summary>Notifications added to 100002's inbox on the server, i minutes old.</summary>
    private static async Task AddAsync(string prefix, int count, Func<int, JsonObject, JsonObject> shape = null)
    {
        using var admin = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("INBOX_SERVER_URL")) };
        admin.DefaultRequestHeaders.Authorization = new("Bearer", InboxServerFixture.TokenFor("100002", "jkim"));
        for (int i = 0; i < count; i++)
        {
            var row = new JsonObject
            {
                ["id"] = $"{prefix}-{i}", ["userId"] = "100002", ["subject"] = $"Subject {prefix}-{i}", ["priority"] = 0,
                ["whenReceived"] = DateTime.UtcNow.AddMinutes(-i), ["isRead"] = false, ["isFlagged"] = false, ["notificationCategoryId"] = "cat-ops",
                ["body"] = $"{{\"msgbody\": {{\"elements\": [{{\"type\": \"paragraph\", \"display\": \"Body of {prefix}-{i}\"}}]}}}}"
            };
            (await admin.PostAsJsonAsync("/admin/notifications", shape?.Invoke(i, row) ?? row)).EnsureSuccessStatusCode();
        }
    }

    private JsonNode State => JsonNode.Parse(File.ReadAllText(server.StateFile));

    /// <summary>A notification as the server holds it.</summary>
    private JsonNode Row(string id) => State["Tables"]["notifications"].AsArray().Select(row => row["Item"]).Single(item => (string)item["id"] == id);

    /// <summary>What the server kept of one kind (installations, logs...) for 100002.</summary>
    private IEnumerable<JsonNode> Records(string kind) =>
        State["Records"][kind]?.AsArray().Where(row => (string)row["Owner"] == "100002").Select(row => row["Item"]) ?? [];

    private static async Task Until(Func<Task<bool>> condition, string what)
    {
        for (var start = DateTime.UtcNow; !await condition(); await Task.Delay(100))
        {
            Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(40), $"Waited in vain for: {what}");
        }
    }

    private static Task Until(Func<bool> condition, string what) => Until(() => Task.FromResult(condition()), what);

    [Fact]
    public async Task TheInboxListPagesFiltersAndChangesNotificationsOnTheServerWithTheUnreadBadge()
    {
        await AddAsync("l", 16, (i, row) => { row["isFlagged"] = i % 4 == 0; return row; });
        var (device, view) = await SignInAsync();
        var viewModel = view.Services.GetRequiredService<NotificationListViewModel>();
        using var context = new BunitContext();
        var page = Render<NotificationList>(view, context);

        // The first page, then the next one when the end of the list scrolls into view.
        page.WaitForAssertion(() => Assert.Equal(15, page.FindAll(".notification-card").Count), TimeSpan.FromSeconds(30));
        await page.InvokeAsync(page.FindComponent<InfiniteScroll>().Instance.OnObservableTargetReachedAsync);
        page.WaitForAssertion(() => Assert.Equal(Math.Min(30, viewModel.TotalNotificationsByFilter), page.FindAll(".notification-card").Count));
        Assert.True(viewModel.TotalNotificationsByFilter > 15);
        Assert.Equal(viewModel.CountOfUnreadNotifications.ToString(), page.Find("#counter").TextContent.Trim());

        // The Flagged chip shows the flagged ones only; Clear Filters shows all again.
        await page.Find("#flagged-filter").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-1")));
        Assert.All(page.FindAll(".notification-card"), card => Assert.NotNull(card.QuerySelector("#flag-icon-selected")));
        Assert.NotEmpty(page.FindAll("#notification-l-4"));
        await page.Find("#clear-filters-button").ClickAsync(new());
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindAll("#notification-l-1")));

        // Read, flag and delete from a card reach the server; the badge follows the unread count.
        long unread = viewModel.CountOfUnreadNotifications;
        await page.Find("#notification-l-1 #read-icon").ClickAsync(new());
        await Until(() => (bool)Row("l-1")["isRead"], "l-1 read on the server");
        page.WaitForAssertion(() => Assert.Equal((unread - 1).ToString(), page.Find("#counter").TextContent.Trim()));
        Assert.Equal(unread - 1, device.BadgeCount);
        await page.Find("#notification-l-2 #flag-icon").ClickAsync(new());
        await Until(() => (bool)Row("l-2")["isFlagged"], "l-2 flagged on the server");
        await page.Find("#notification-l-3 #delete-icon").ClickAsync(new());
        await page.FindAll("button").Single(button => button.TextContent.Trim() == "Delete").ClickAsync(new());
        await Until(() => (bool)Row("l-3")["deleted"], "l-3 deleted on the server");
        page.WaitForAssertion(() => Assert.Empty(page.FindAll("#notification-l-3")));
    }
}
