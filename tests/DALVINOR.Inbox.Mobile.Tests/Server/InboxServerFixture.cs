using System.Text.Json.Nodes;
using InboxServer;
using InboxServer.Auth;
using InboxServer.State;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.Tests.Server;

/// <summary>
/// Starts the back-end stand-in (stubs/InboxServer) in the test process on a free port of
/// 127.0.0.1, over HTTPS, with its state in a temp file seeded from the shipped seed.json, and
/// points the app at it (INBOX_SERVER_URL). Tests share one through
/// [Collection(InboxServerFixture.Collection)].
/// </summary>
public sealed class InboxServerFixture : IAsyncLifetime
{
    public const string Collection = "InboxServer";

    private static ServerState _state;

    private WebApplication _app;

    public string Url { get; private set; }

    public string StateFile { get; } = Path.GetTempFileName();

    public async Task InitializeAsync()
    {
        // .ci/run makes the certificate and exports SSL_CERT_FILE before the test process starts
        // (a process cannot change the trust store it has begun with).
        string bundle = Environment.GetEnvironmentVariable("SSL_CERT_FILE")
            ?? throw new InvalidOperationException("Export SSL_CERT_FILE=$(bash stubs/InboxServer/make-cert.sh) first, as .ci/run does.");
        string local = Path.GetDirectoryName(bundle);
        _app = InboxServerApp.Create(["--port=0", $"--state={StateFile}", $"--seed={Path.Combine(AppContext.BaseDirectory, "seed.json")}", $"--cert={local}/server.crt", $"--key={local}/server.key"]);
        await _app.StartAsync();
        Url = _app.Urls.First();
        _state = _app.Services.GetRequiredService<ServerState>();
        Environment.SetEnvironmentVariable("INBOX_SERVER_URL", Url);
    }

    public async Task DisposeAsync()
    {
        if (_app != null)
        {
            await _app.DisposeAsync();
        }
        File.Delete(StateFile);
    }

    /// <summary>Changes the server's state, as editing its state file before a start does.</summary>
    public static void ChangeState(Action<StateData> change) => _state.Write(data =>
    {
        change(data);
        return data;
    });

    /// <summary>A JWT that the started server signed, naming the user as the app's access tokens do.</summary>
    public static string TokenFor(string userId, string accountName) =>
        Tokens.Issue(_state, new JsonObject { ["apaempid"] = userId, ["winaccountname"] = accountName }, TimeSpan.FromHours(1));
}

[CollectionDefinition(InboxServerFixture.Collection)]
public sealed class InboxServerCollection : ICollectionFixture<InboxServerFixture>
{
}
