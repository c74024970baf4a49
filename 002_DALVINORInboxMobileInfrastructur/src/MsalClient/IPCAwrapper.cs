/*
 * Wraps an MSAL public client: initialize it, acquire tokens by employee number and password or
 * silently, check account and login state, sign out, and clear the cache. Both acquire calls may
 * return null.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;

public interface IPcaWrapper
{
    string[] Scopes { get; set; }
    Task<AccessTokenInfo?> AcquireTokenByUsernamePasswordAsync(string[] scopes, string employeeNumber, string dalvinorPassword);

    Task<AccessTokenInfo?> AcquireTokenSilentAsync(string[] scopes);

    Task SignOutAsync();

    Task<bool> AccountExists();
    bool IsLoggedIn { get; }
    bool PCAIsInitialized();

    Task ClearCacheAsync();

    void InitializePCAWrapper();

    ILogger Log { get; set; }
}
