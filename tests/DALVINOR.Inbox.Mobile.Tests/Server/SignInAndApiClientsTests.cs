using System.IdentityModel.Tokens.Jwt;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Incidents;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Tests.Sync;
using Microsoft.Identity.Client;

namespace DALVINOR.Inbox.Mobile.Tests.Server;

/// <summary>
/// Sign-in through the app's PcaWrapper (MSAL against the ADFS stand-in), and the API clients and
/// Papyrus's repository with the token it gives, all at the URLs the environment configuration and
/// Papyrus's Urls take from INBOX_SERVER_URL.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class SignInAndApiClientsTests(InboxServerFixture server)
{
    private readonly EnvironmentConfiguration _environment = new(EnvironmentType.Production);

    private PcaWrapper NewPcaWrapper()
    {
        // As the app's ServerConfiguration copies the environment into the MSAL settings.
        MsalConfiguration.CLIENT_ID = _environment.MsalConfiguration_CLIENT_ID;
        MsalConfiguration.USER_DOMAIN_NAME = _environment.MsalConfiguration_USER_DOMAIN_NAME;
        MsalConfiguration.AUTHORITY = $"https://{_environment.MsalConfiguration_OIDC_AUTHORITY}";
        var pca = new PcaWrapper();
        pca.InitializePCAWrapper();
        return pca;
    }

    /// <summary>The authorization service's part the clients use: the token of the user signed in.</summary>
    private async Task<IAuthorizationService> SignedInAsync(string employeeNumber, string password)
    {
        var pca = NewPcaWrapper();
        AccessTokenInfo token = await pca.AcquireTokenByUsernamePasswordAsync(pca.Scopes, employeeNumber, password);
        return Fake<IAuthorizationService>.Create(new() { ["GetTokenInfo"] = _ => Task.FromResult(token) });
    }

    [Fact]
    public async Task SignIn_RightPasswordGivesTheUsersToken_WrongOneIsRefusedAsTheAppExpects()
    {
        Assert.Equal($"{server.Url}/adfs", $"https://{_environment.MsalConfiguration_OIDC_AUTHORITY}");
        var pca = NewPcaWrapper();

        // AuthorizationViewModel recognises a wrong password by this text.
        var refused = await Assert.ThrowsAnyAsync<MsalException>(() => pca.AcquireTokenByUsernamePasswordAsync(pca.Scopes, "100001", "wrong"));
        Assert.Contains("Invalid 'username' or 'password'", refused.Message);
        Assert.False(pca.IsLoggedIn);

        var token = await pca.AcquireTokenByUsernamePasswordAsync(pca.Scopes, "100001", "Inbox#2024");
        Assert.True(pca.IsLoggedIn);
        Assert.Equal("apaempid: 100001", token.UserId);
        var claims = new JwtSecurityTokenHandler().ReadJwtToken(token.AccessToken).Claims.ToDictionary(c => c.Type, c => c.Value);
        Assert.Equal(("100001", "areed", "Alex", "Reed"), (claims["apaempid"], claims["winaccountname"], claims["given_name"], claims["family_name"]));
        Assert.True(token.ExpiresAtUtc > DateTimeOffset.UtcNow.AddMinutes(50));

        // The account is kept: the silent call the app makes on every request finds it.
        Assert.True(await pca.AccountExists());
        Assert.Equal(token.AccessToken, (await pca.AcquireTokenSilentAsync(pca.Scopes)).AccessToken);
    }

    [Fact]
    public async Task ApiClients_ReachTheServerWithTheSignedInUsersToken_AndNotWithout()
    {
        var auth = await SignedInAsync("100002", "Inbox#2025");

        var api = new InboxApiSpecClientService(_environment.ApiConfiguration_BASE_URL, new HttpClient()) { AuthorizationService = auth };
        var details = await api.DetailsAsync(ApiConfiguration.API_VERSION);
        Assert.Equal(("100002", "DFW"), (details.EmployeeNumber, details.Base));

        var monitor = new InboxServiceMonitorApiClientService(_environment.ApiServiceMonitorConfiguration_BASE_URL, new HttpClient()) { AuthorizationService = auth };
        var incidents = await new IncidentsService(monitor).GetIncidentsAsync();
        Assert.Equal((1, Severity.Warning), (Assert.Single(incidents).Id, incidents[0].Severity));

        var anonymous = new InboxApiSpecClientService(_environment.ApiConfiguration_BASE_URL, new HttpClient());
        Assert.Equal(401, (await Assert.ThrowsAsync<ApiException>(() => anonymous.UnreadCountAsync(ApiConfiguration.API_VERSION))).StatusCode);
    }

    [Fact]
    public async Task PapyrusRepository_ReadsTheDocumentsAndKeepsTheUsersFavorites()
    {
        var repository = new RemoteMetadataRepository(await SignedInAsync("100001", "Inbox#2024"),
            Fake<IInternetStateProvider>.Create(new() { ["get_IsOnline"] = _ => true }),
            Fake<IConfigurationManager>.Create(new() { ["get_ServerContext"] = _ => Fake<IServerConfiguration>.Create(new() { ["get_Current"] = _ => _environment }) }),
            Fake<IPreferencesService>.Create(), new PapyrusHttpClientProvider(new HttpClient()), Fake<ILogger>.Create());

        var documents = await repository.FetchMetadata();
        // The seeded documents (tests may add more through the admin route).
        Assert.Superset(new HashSet<string> { "Fatigue Risk Guide", "Pay Rates 2024", "Safety Bulletin 24-01" }, documents.Select(d => d.Title).ToHashSet());
        Assert.All(documents, d => Assert.True(d.Size > 0 && d.Path.EndsWith($"/{d.Name}")));

        var added = new FavoritesModel();
        added.Files.AddRange(["file-1", "file-2"]);
        added.Folders.Add("/Safety");
        Assert.True(await repository.SetFavorites(added));
        var removed = new FavoritesModel();
        removed.Files.Add("file-1");
        Assert.True(await repository.DeleteFavorites(removed));
        var favorites = await repository.GetFavorites();
        Assert.Equal(["file-2"], favorites.Files);
        Assert.Equal(["/Safety"], favorites.Folders);
    }
}
