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
/// Offline sync through DataSyncClient against the server stand-in: the conflict resolution of
/// refused pushes.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class DataSyncClientTests(InboxServerFixture server) : IDisposable
{
    /// <summary>
    /// Each test instance has its own folder, removed in Dispose, so one test's offline database
    /// cannot leak into another.
    /// </summary>
    private readonly string _dbFolder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Kept in a field so the test can count the logged discard messages at the end.
    /// </summary>
    private readonly ILogger _logger = Fake<ILogger>.Create();
    private readonly ISynchronizationService _synchronization = Fake<ISynchronizationService>.Create();

    private async Task<(DataSyncClient Client, HttpClient Server)> StartAsync(string userId)
    {
        // Signed by the started server; the client and the direct HTTP calls use this same token,
        // so both act as the same user.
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
    public async Task RefusedPush_ServerCopyWinsOrLocalChangeIsDropped()
    {
        var (client, http) = await StartAsync("C1");
        await AddAsync(http, "notifications", new { id = "c1-changed", subject = "first", whenReceived = DateTime.UtcNow });
        await AddAsync(http, "notifications", new { id = "c1-deleted", subject = "gone", whenReceived = DateTime.UtcNow });
        // Both notifications reach the local store here, before the server copies are changed.
        await client.PullNotificationsAsync();

        (await http.PutAsJsonAsync("/api/v1.0/currentUser/notifications/c1-changed", new { id = "c1-changed", subject = "changed on server", whenReceived = DateTime.UtcNow })).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync("/api/v1.0/currentUser/notifications/c1-deleted")).StatusCode);
        var local = await client.GetAllNotificationsForCurrentUserByRangeAsync(0, 20, null);
        foreach (var notification in local)
        {
            notification.IsRead = true;
        }
        // These local changes become pending operations that conflict with the server's newer
        // state.
        await client.UpdateNotificationsAsync(local);

        await client.PushNotificationsAsync();
        // Zero pending means both refused operations were dropped rather than left queued for a
        // retry.
        Assert.Equal(0, client.GetPendingOperations());
        var changed = await client.GetNotificationByIdAsync("c1-changed");
        Assert.Equal("changed on server", changed.Subject);
        Assert.False(changed.IsRead);
        Assert.Null(await client.GetNotificationByIdAsync("c1-deleted"));
        // Two discards: one for each notification.
        Assert.Equal(2, Fake<ILogger>.Of(_logger).Calls.Count(c => c.Args.OfType<string>().Any(a => a.EndsWith("Operation discarded."))));
    }
}
