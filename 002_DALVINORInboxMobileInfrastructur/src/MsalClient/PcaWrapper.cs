/*
 * Wraps an MSAL public client application bound to an ADFS authority. It signs users in with
 * employee number and password, renews tokens silently from the token cache, and clears that cache
 * on sign-out. InitializePCAWrapper builds the client, and only the silent path builds it on
 * demand, so the password and account-check paths need it built first. Each successful acquisition
 * becomes an AccessTokenInfo through SetTokenInfo.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Microsoft.Identity.Client;
using System.Security.Claims;

namespace DALVINOR.Inbox.Mobile.Infrastructure.MsalClient
{
    public class PcaWrapper : IPcaWrapper
    {
        internal IPublicClientApplication PCA { get; private set; }
        internal bool UseEmbedded { get; set; } = false;
        public bool IsLoggedIn { get; private set; }

        public ILogger Log { get; set; }

        public void InitializePCAWrapper()
        {
            PCA = PublicClientApplicationBuilder.Create(MsalConfiguration.CLIENT_ID)
            .WithAdfsAuthority(MsalConfiguration.AUTHORITY, true)
            .Build();
        }
        public string[] Scopes { get; set; } = MsalConfiguration.SCOPES;

        /// <summary>
        /// Uses the first cached account, and an empty cache throws before MSAL is asked for a
        /// token. Both failure kinds are recorded as Application Insights custom events through
        /// Log, which must be set, and rethrown as plain Exceptions carrying only the message, so
        /// callers cannot catch MsalUiRequiredException itself.
        /// </summary>
        public async Task<AccessTokenInfo> AcquireTokenSilentAsync(string[] scopes)
        {

            if (!PCAIsInitialized())
            {
                InitializePCAWrapper();
            }

            var accounts = await PCA.GetAccountsAsync();
            if (!accounts.Any())
            {
                throw new Exception("Accounts not exist in cache");
            }

            var account = accounts?.FirstOrDefault();
            try
            {
                var authResult = await PCA.AcquireTokenSilent(scopes, account?.Username)
                           .WithAdfsAuthority(MsalConfiguration.AUTHORITY, true)
                           .ExecuteAsync();

                return SetTokenInfo(authResult);
            }
            catch (MsalUiRequiredException)
            {
                Log.LogCustomEventToAppInsights("AcquireTokenSilentAsync: The refresh token received in 'refresh_token' parameter has expired.", new Dictionary<string, string> { { "Username is not null", (!string.IsNullOrEmpty(account?.Username)).ToString() } });

                throw new Exception("The refresh token received in 'refresh_token' parameter has expired.");
            }
            catch (Exception ex)
            {
                Log.LogCustomEventToAppInsights("AcquireTokenSilentAsync: " + ex.Message, new Dictionary<string, string> { { "Exeption", ex.Message }, { "InnerExeption", ex.InnerException != null && ex.InnerException.StackTrace != null ? ex.InnerException.StackTrace.ToString() : string.Empty } });

                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Builds the user principal from the employee number, "@" and USER_DOMAIN_NAME. IsLoggedIn
        /// becomes true only after MSAL succeeds, and a failure propagates unchanged; silent
        /// renewal never sets this flag.
        /// </summary>
        public async Task<AccessTokenInfo?> AcquireTokenByUsernamePasswordAsync(string[] scopes, string employeeNumber, string dalvinorPassword)
        {
            var result = await PCA.AcquireTokenByUsernamePassword(scopes, employeeNumber + "@" + MsalConfiguration.USER_DOMAIN_NAME, dalvinorPassword)
                .WithAdfsAuthority(MsalConfiguration.AUTHORITY, true)
                .ExecuteAsync();

            IsLoggedIn = true;
            return SetTokenInfo(result);
        }

        public async Task SignOutAsync()
        {
            await ClearCacheAsync();
            IsLoggedIn = false;
        }

        /// <summary>
        /// Removes one account per pass and re-reads the account list, looping until the cache
        /// reports none; does nothing when the client was never built.
        /// </summary>
        public async Task ClearCacheAsync()
        {
            if (PCA == null)
            {
                return;
            }

            var accounts = (await PCA.GetAccountsAsync()).ToList();
            while (accounts.Any())
            {
                // clear current account tokens
                await PCA.RemoveAsync(accounts.First());
                accounts = (await PCA.GetAccountsAsync()).ToList();
            }
        }

        public async Task<bool> AccountExists()
        {
            var accounts = await PCA.GetAccountsAsync().ConfigureAwait(false);
            return accounts.Any();
        }

        public bool PCAIsInitialized()
        {
            return !(PCA == null);
        }

        /// <summary>
        /// UserId comes from the first claim of type apaempid. The duration is measured from the
        /// moment of the call: a token expiring 45 minutes later gets a duration of about 45
        /// minutes.
        /// </summary>
        private AccessTokenInfo? SetTokenInfo(AuthenticationResult authenticationResult)
        {

            var authInfo = new AccessTokenInfo()
            {
                UserId = authenticationResult.ClaimsPrincipal.Claims.FirstOrDefault(s => s.Type == "apaempid").ToString(),
                AccessToken = authenticationResult.AccessToken,
                ExpiresAtUtc = authenticationResult.ExpiresOn,
            };
            authInfo.AccessTokenDurationTime = authInfo.ExpiresAtUtc - DateTime.UtcNow;
            return authInfo;
        }
    }
}
