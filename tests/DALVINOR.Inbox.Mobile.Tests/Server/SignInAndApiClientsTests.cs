using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Incidents;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using Microsoft.Identity.Client;

namespace DALVINOR.Inbox.Mobile.Tests.Server;

/// <summary>
/// Sign-in through the app's PcaWrapper (MSAL against the ADFS stand-in) and the API clients with
/// the token it gives, all at the URLs the environment configuration takes from INBOX_SERVER_URL.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class SignInAndApiClientsTests(InboxServerFixture server)
{
    private readonly EnvironmentConfiguration _environment = new(EnvironmentType.Production);

    /// <summary>The authorization service's part the clients use: the signed-in user's token.</summary>
    public class TokenSource : DispatchProxy
    {
        public AccessTokenInfo Token { get; set; }

        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IAuthorizationService.GetTokenInfo) ? Task.FromResult(Token) : throw new NotSupportedException(method.Name);
    }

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
        var pca = NewPcaWrapper();
        var auth = DispatchProxy.Create<IAuthorizationService, TokenSource>();
        ((TokenSource)(object)auth).Token = await pca.AcquireTokenByUsernamePasswordAsync(pca.Scopes, "100002", "Inbox#2025");

        var api = new InboxApiSpecClientService(_environment.ApiConfiguration_BASE_URL, new HttpClient()) { AuthorizationService = auth };
        var details = await api.DetailsAsync(ApiConfiguration.API_VERSION);
        Assert.Equal(("100002", "DFW"), (details.EmployeeNumber, details.Base));

        var monitor = new InboxServiceMonitorApiClientService(_environment.ApiServiceMonitorConfiguration_BASE_URL, new HttpClient()) { AuthorizationService = auth };
        var incidents = await new IncidentsService(monitor).GetIncidentsAsync();
        Assert.Equal((1, Severity.Warning), (Assert.Single(incidents).Id, incidents[0].Severity));

        var anonymous = new InboxApiSpecClientService(_environment.ApiConfiguration_BASE_URL, new HttpClient());
        Assert.Equal(401, (await Assert.ThrowsAsync<ApiException>(() => anonymous.UnreadCountAsync(ApiConfiguration.API_VERSION))).StatusCode);
    }
}
