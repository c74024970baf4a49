using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using DALVINOR.Inbox.Mobile.Tests.Server;

namespace DALVINOR.Inbox.Mobile.Tests.Sync;

/// <summary>
/// Offline sync through DataSyncClient against the server stand-in: pull, offline change, push,
/// and the conflict resolution of refused pushes.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class DataSyncClientTests(InboxServerFixture server) : IDisposable
{
    private readonly string _dbFolder = Directory.CreateTempSubdirectory().FullName;
    private readonly ILogger _logger = Fake<ILogger>.Create();
    private readonly ISynchronizationService _synchronization = Fake<ISynchronizationService>.Create();

    private async Task<(DataSyncClient Client, HttpClient Server)> StartAsync(string userId)
    {
        string token = InboxServerFixture.TokenFor(userId, $"acc{userId}");
        IAuthorizationService authorization = Fake<IAuthorizationService>.Create(new()
        {
            ["GetTokenInfo"] = _ => Task.FromResult(new AccessTokenInfo { AccessToken = token, UserId = userId, ExpiresAtUtc = DateTimeOffset.UtcNow.AddHours(1) })
        });
        var client = new DataSyncClient(authorization,
            Fake<IInternetStateProvider>.Create(new() { ["get_IsOnline"] = _ => true }),
            Fake<IDeviceInstallationService>.Create(), _logger, Fake<IUserAccountService>.Create(), _synchronization,
            Fake<IUserProfileService>.Create(), Fake<IPreferencesService>.Create(new() { ["Get"] = args => args[1] }));
        ApiConfiguration.BASE_URL = server.Url;
        await client.InitializeOfflineClient(Path.Combine(_dbFolder, $"{userId}_inboxOfflineData.db"), []);
        Assert.True(client.IsReadyForOperations());

        var http = new HttpClient { BaseAddress = new Uri(server.Url) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", token);
        return (client, http);
    }

    public void Dispose() => Directory.Delete(_dbFolder, recursive: true);

    private static async Task AddAsync(HttpClient http, string table, object item) =>
        (await http.PostAsJsonAsync($"/api/v1.0/currentUser/{table}", item)).EnsureSuccessStatusCode();

    [Fact]
    public async Task PullNotifications_ChangeOffline_PushReachesServer()
    {
        var (other, otherHttp) = await StartAsync("S2");
        await AddAsync(otherHttp, "notifications", new { id = "s2-1", subject = "not mine", whenReceived = DateTime.UtcNow });
        var (client, http) = await StartAsync("S1");
        await AddAsync(http, "notifications", new { id = "s1-old", subject = "old", whenReceived = DateTime.UtcNow.AddDays(-1) });
        await AddAsync(http, "notifications", new { id = "s1-new", subject = "new", whenReceived = DateTime.UtcNow });

        await client.PullNotificationsAsync();
        var notifications = await client.GetAllNotificationsForCurrentUserByRangeAsync(0, 20, null);
        Assert.Equal(["s1-new", "s1-old"], notifications.Select(n => n.Id));
        Assert.Equal(2, await client.GetUnreadNotificationsCountAsync());

        notifications[1].IsRead = true;
        notifications[1].IsFlagged = true;
        await client.UpdateNotificationsAsync([notifications[1]]);
        Assert.Equal(1, await client.GetUnreadNotificationsCountAsync());
        Assert.Equal(1, client.GetPendingOperations());

        await client.PushNotificationsAsync();
        Assert.Equal(0, client.GetPendingOperations());
        var onServer = await http.GetFromJsonAsync<JsonObject>("/api/v1.0/currentUser/notifications/s1-old");
        Assert.True((bool)onServer["isRead"] && (bool)onServer["isFlagged"]);

        // Pushed subscription changes ask the other devices to synchronise, once a push.
        await AddAsync(http, "subscriptions", new { id = "s1-a", notificationSubCategoryId = "1", sound = "a" });
        await AddAsync(http, "subscriptions", new { id = "s1-b", notificationSubCategoryId = "2", sound = "b" });
        await client.PullSubscriptionsForCurrentUserAsync();
        foreach (var subscription in await client.GetUserSubscriptionsAsync())
        {
            subscription.IsActive = true;
            await client.UpdateSubscriptionForCurrentUserAsync(subscription);
        }
        await client.PushSubscriptionsForCurrentUserAsync();
        Assert.Single(Fake<ISynchronizationService>.Of(_synchronization).Calls, c => (PushNotificationAction)c.Args[0] == PushNotificationAction.RefreshSubscriptions);
        Assert.Equal(2, (await client.GetUserActiveSubscriptionsAsync()).Count);
    }

    [Fact]
    public async Task RefusedPush_ServerCopyWinsOrLocalChangeIsDropped()
    {
        var (client, http) = await StartAsync("C1");
        await AddAsync(http, "notifications", new { id = "c1-changed", subject = "first", whenReceived = DateTime.UtcNow });
        await AddAsync(http, "notifications", new { id = "c1-deleted", subject = "gone", whenReceived = DateTime.UtcNow });
        await client.PullNotificationsAsync();

        (await http.PutAsJsonAsync("/api/v1.0/currentUser/notifications/c1-changed", new { id = "c1-changed", subject = "changed on server", whenReceived = DateTime.UtcNow })).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync("/api/v1.0/currentUser/notifications/c1-deleted")).StatusCode);
        var local = await client.GetAllNotificationsForCurrentUserByRangeAsync(0, 20, null);
        foreach (var notification in local)
        {
            notification.IsRead = true;
        }
        await client.UpdateNotificationsAsync(local);

        await client.PushNotificationsAsync();
        Assert.Equal(0, client.GetPendingOperations());
        var changed = await client.GetNotificationByIdAsync("c1-changed");
        Assert.Equal("changed on server", changed.Subject);
        Assert.False(changed.IsRead);
        Assert.Null(await client.GetNotificationByIdAsync("c1-deleted"));
        Assert.Equal(2, Fake<ILogger>.Of(_logger).Calls.Count(c => c.Args.OfType<string>().Any(a => a.EndsWith("Operation discarded."))));
    }
}
