/*
 * Signs the user in, keeps their access token current, and validates two further passwords.
 * SignInADFSAsync loads the selected environment from preferences, initializes the client wrapper,
 * clears its cache and acquires a token with the employee number and password, then saves the
 * account together with that token. GetTokenInfo runs inside a SemaphoreLocker. It reloads the
 * saved account and renews the token silently, falling back to a password sign-in. Network errors
 * switch the app offline and keep the stored token, while other errors send a SignOutMessage. The
 * constructor hands this instance and the internet state provider to both API client services.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using AccessTokenInfo = DALVINOR.Inbox.Mobile.Core.Models.AccessTokenInfo;
using IAppInsightsHelpers = DALVINOR.Inbox.Mobile.Infrastructure.Logger.ILogger;
using TokenInfo = DALVINOR.Inbox.Mobile.Core.Models.TokenInfo;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Authorization
{
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IPcaWrapper _pcaWrapper;
        private readonly IUserAccountService _userAccountService;
        private readonly IAppInsightsHelpers _logger;
        private readonly Factories.IHttpClientFactory _httpClientFactory;
        private readonly IPreferencesService _preferencesService;
        private readonly InboxApiSpecClientService _inboxApiSpecClientService;
        private readonly IInternetStateProvider _internetStateProvider;
        private readonly ITokenService _tokenService;
        private readonly InboxServiceMonitorApiClientService _inboxServiceMonitorApiClientService;

        /// <summary>
        /// _userAccount is set only by GetTokenInfo and cleared by ClearService; SignInADFSAsync
        /// saves through the account service without setting it, so this stays false until
        /// GetTokenInfo runs.
        /// </summary>
        public bool IsLoggedIn =>
            _userAccount?.AccessTokenInfo != null;

        public UserAccount UserAccount => _userAccount;

        /// <summary>
        /// Set only by GetSabreAccountValidationErrorAsync, even when the returned token info
        /// reports an error.
        /// </summary>
        public TokenInfo SabreResVerificationInfo { get; set; }

        private UserAccount _userAccount;
        /// <summary>
        /// Null until InitLatestSelectedEnvironmentVariables runs.
        /// </summary>
        private EnvironmentConfiguration _environment;
        /// <summary>
        /// GetTokenInfo runs its whole body through this locker.
        /// </summary>
        private readonly SemaphoreLocker _locker = new();


        public AuthorizationService(IPcaWrapper pcaWrapper,
            IUserAccountService userAccountService,
            IAppInsightsHelpers logger,
            Factories.IHttpClientFactory httpClientFactory,
            IPreferencesService preferencesService,
            IInternetStateProvider internetStateProvider,
            InboxApiSpecClientService inboxApiSpecClientService,
            ITokenService tokenService,
            InboxServiceMonitorApiClientService inboxServiceMonitorApiClientService)
        {
            _pcaWrapper = pcaWrapper;
            _userAccountService = userAccountService;
            _logger = logger;
            _httpClientFactory = httpClientFactory;
            _preferencesService = preferencesService;
            _internetStateProvider = internetStateProvider;
            _inboxApiSpecClientService = inboxApiSpecClientService;
            _tokenService = tokenService;
            _inboxServiceMonitorApiClientService = inboxServiceMonitorApiClientService;

            // Both API client services receive this instance and the connection provider when this
            // service is constructed, before any token call.
            _inboxApiSpecClientService.AuthorizationService = this;
            _inboxApiSpecClientService.InternetStateProvider = _internetStateProvider;

            _inboxServiceMonitorApiClientService.AuthorizationService = this;
            _inboxServiceMonitorApiClientService.InternetStateProvider = _internetStateProvider;
        }

        public async Task<AccessTokenInfo> GetTokenInfo()
        {
            return await _locker.LockAsync(async () =>
            {
                try
                {
                    // The account is reloaded on every call, so an account saved elsewhere, for
                    // example by SignInADFSAsync, is picked up here.
                    _userAccount = await _userAccountService.GetUserAccountAsync();

                    // Employee number, password and token must all be non-null; empty strings
                    // still pass this check.
                    if (_userAccount is { EmployeeNumber: not null, DalvinorPassword: not null, AccessTokenInfo: not null })
                    {
                        // While offline, the stored token is returned as is, with no
                        // initialization or renewal.
                        if (!_internetStateProvider.IsOnline) return _userAccount.AccessTokenInfo;

                        // The wrapper and environment are initialized only the first time they are
                        // needed.
                        InitAuth();

                        var updatedAccessTokenInfo = await AcquireMsalAuthenticationResultAsync(_userAccount.EmployeeNumber,
                                    _userAccount.DalvinorPassword);

                        // A null result is logged but still saved and returned, replacing the old
                        // token, so IsLoggedIn becomes false.
                        if (updatedAccessTokenInfo == null)
                        {
                            _logger.LogWarning("Unable to get access token info.", "GetTokenInfo");
                        }

                        _userAccount.AccessTokenInfo = updatedAccessTokenInfo;
                        await _userAccountService.SetUserAccountAsync(_userAccount);

                        return updatedAccessTokenInfo;
                    }

                    // The log records only whether the password is null, empty or present, never
                    // its value.
                    StringBuilder logWarningMessage = new StringBuilder("User account validation failed.");
                    string userAccountState = _userAccount == null ? "null" : "not null";
                    var isOnline = _internetStateProvider.IsOnline;
                    logWarningMessage.Append($"_userAccount is {userAccountState}");

                    if (_userAccount != null)
                    {
                        string dalvinorPassword = _userAccount.DalvinorPassword == null ? "is null" : (string.IsNullOrEmpty(_userAccount.DalvinorPassword) ? "is empty" : "exists");
                        string accessToken = _userAccount.AccessTokenInfo == null ? "null" : "not null";
                        logWarningMessage.Append($"EmployeeNumber = {_userAccount.EmployeeNumber}, password {dalvinorPassword}, AccessTokenInfo is {accessToken}");
                    }

                    _logger.LogWarning(logWarningMessage.ToString(), "GetTokenInfo");
                    return null;
                }
                catch (Exception ex) when (ex is HttpRequestException or WebException)
                {
                    // The acquire helper handles its own network errors, so this catch covers
                    // network failures from the other calls in this block. It goes offline and
                    // returns the token held in memory.
                    await _internetStateProvider.GoOfflineAsync("GetTokenInfo");
                    _logger.LogCustomEventToAppInsights("Error acquiring authentication result. Go to offline", new Dictionary<string, string> { { "exception_message", ex.Message } });
                    return _userAccount.AccessTokenInfo;
                }
                catch (Exception ex)
                {
                    // Any other failure broadcasts a sign-out and returns null.
                    _logger.LogWarning(ex, "Error acquiring authentication result. Sing Out User", "GetTokenInfo");
                    WeakReferenceMessenger.Default.Send(new SignOutMessage());
                    return null;
                }
            });
        }

        private void InitAuth()
        {
            //Need to do this check because the InitLatestSelectedEnvironmentVariables method
            //may not be the first call to this instance
            //And just in case if that scenario the environment would be double init (2 times) on singing
            //As we are using Singleton for this instance, there must be only one instance of it
            //And only once init process
            if (!_pcaWrapper.PCAIsInitialized())
            {
                _logger.LogCustomEventToAppInsights("Init Auth process.");

                // Environment values are loaded before the wrapper is initialized, in the same
                // order SignInADFSAsync uses.
                InitLatestSelectedEnvironmentVariables();
                InitializePCAWrapper();
            }
        }

        private async Task<AccessTokenInfo> AcquireMsalAuthenticationResultAsync(string employeeNumber, string password)
        {
            try
            {

                // Failures from the password fallback inside AcquireTokenAsync reach the catches
                // below.
                var authResult = await AcquireTokenAsync(employeeNumber, password);

                return authResult;
            }
            catch (Exception ex ) when (ex is HttpRequestException or WebException)
            {
                // On a network failure, the account is read again and its stored token is returned
                // instead of null.
                await _internetStateProvider.GoOfflineAsync("AcquireMsalAuthenticationResultAsync");
                var userAccount = await _userAccountService.GetUserAccountAsync();
                _logger.LogCustomEventToAppInsights("Error acquiring authentication result. Go to offline", new Dictionary<string, string> { { "exception_message", ex.Message } });
                return userAccount.AccessTokenInfo;
            }
            catch (Exception ex)
            {
                // Any other failure, including a rejected password, triggers a sign-out and
                // returns null.
                _logger.LogWarning(ex, "Error acquiring authentication result. Sing Out User", "AcquireMsalAuthenticationResultAsync");
                WeakReferenceMessenger.Default.Send(new SignOutMessage());
                return null;
            }
        }

        private async Task<AccessTokenInfo> AcquireTokenAsync(string employeeNumber, string password)
        {
            try
            {
                // A silent renewal is tried first, using the scopes held by the wrapper.
                var authResult = await _pcaWrapper.AcquireTokenSilentAsync(_pcaWrapper.Scopes).ConfigureAwait(false);

                return authResult;
            }
            catch (Exception ex)
            {
                // After any silent failure, the cache is cleared and a password sign-in is tried;
                // exceptions from that attempt propagate to the caller.
                _logger.LogCustomEventToAppInsights("Error silent get token.", new Dictionary<string, string> { { "exception_message", ex.Message } });
                await _pcaWrapper.ClearCacheAsync();

                var authResult = await _pcaWrapper.AcquireTokenByUsernamePasswordAsync(_pcaWrapper.Scopes, employeeNumber, password).ConfigureAwait(false);

                return authResult;
            }
        }

        public async Task RemoveAuthenticationResultFromMsalCache()
        {
            try
            {
                // Failures are logged and swallowed, so a sign-in that calls this can carry on.
                await _pcaWrapper.SignOutAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error removing authentication result from MSAL cache.", "RemoveAuthenticationResultFromMsalCache");
            }
        }

        public async Task<AccessTokenInfo> SignInADFSAsync(string employeeNumber, string dalvinorPassword)
        {
            try
            {
                _logger.LogCustomEventToAppInsights("SingInADFSAsync");

                // Unlike InitAuth, this reinitializes on every sign-in, so a newly selected
                // environment takes effect.
                InitLatestSelectedEnvironmentVariables();
                InitializePCAWrapper();
                await RemoveAuthenticationResultFromMsalCache();


                var authResult = await _pcaWrapper.AcquireTokenByUsernamePasswordAsync(_pcaWrapper.Scopes, employeeNumber, dalvinorPassword).ConfigureAwait(false);

                // The two extra passwords are carried over from the previously saved account, or
                // are null when there was none.
                var currentUserAccount = await _userAccountService.GetUserAccountAsync();
                await _userAccountService.SetUserAccountAsync(new UserAccount
                {
                    EmployeeNumber = employeeNumber,
                    DalvinorPassword = dalvinorPassword,
                    ResPassword = currentUserAccount?.ResPassword,
                    DecsPassword = currentUserAccount?.DecsPassword,
                    AccessTokenInfo = authResult
                });

                return authResult;
            }
            catch (Exception ex) when (ex is HttpRequestException or WebException)
            {
                // A network failure returns null without saving any account.
                await _internetStateProvider.GoOfflineAsync("SignInADFSAsync");
                _logger.LogCustomEventToAppInsights("Error acquiring authentication result. Go to offline", new Dictionary<string, string> { { "exception_message", ex.Message } });
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error acquiring authentication result. Sing Out User", "SignInADFSAsync");
                WeakReferenceMessenger.Default.Send(new SignOutMessage());
                return null;
            }
        }

        private void InitLatestSelectedEnvironmentVariables()
        {
            _environment = EnvironmentConfiguration.CreateEnvironmentConfig(_preferencesService);
            InitInfrastructureEnvironmentVariables();
        }

        private void InitInfrastructureEnvironmentVariables()
        {
            // When no configuration is produced, the constants keep whatever values they held
            // before.
            if (_environment != null)
            {
                //API environment Variables
                Constants.ApiConfiguration.BASE_URL = _environment.ApiConfiguration_BASE_URL;
                // The API base URL goes both into the shared constants and into the API client
                // service.
                _inboxApiSpecClientService.BaseUrl = _environment.ApiConfiguration_BASE_URL;

                //MSAL environment Variables
                Constants.MsalConfiguration.OIDC_AUTHORITY = _environment.MsalConfiguration_OIDC_AUTHORITY;
                Constants.MsalConfiguration.USER_DOMAIN_NAME = _environment.MsalConfiguration_USER_DOMAIN_NAME;
                Constants.MsalConfiguration.CLIENT_ID = _environment.MsalConfiguration_CLIENT_ID;
                Constants.MsalConfiguration.AUTHORITY = @$"https://{Constants.MsalConfiguration.OIDC_AUTHORITY}";
                Constants.MsalConfiguration.SABRE_TASK_BASE_URL = _environment.MsalConfiguration_SABRE_TASK_BASE_URL;

                _logger.LogCustomEventToAppInsights("InitInfrastructureEnvironmentVariables _environment",
                    new Dictionary<string, string> { { "EnvironmentKey", _environment.EnvironmentKey }, { "OIDC_AUTHORITY", _environment.MsalConfiguration_OIDC_AUTHORITY } });
            }
        }

        public async Task<string> GetSabreAccountValidationErrorAsync(CancellationToken cancelToken, string empNumber, string dalvinorPassword, string sabrePassword)
        {
            var errorResult = string.Empty;

            try
            {
                // Each validation gets a new cookie container, so no cookies carry over between
                // calls.
                var cookieContainer = new CookieContainer();
                var tokenInfoDecs = await _tokenService.GetTascDecsTokenAsync(empNumber, dalvinorPassword, empNumber, sabrePassword, cookieContainer, cancelToken);
                SabreResVerificationInfo = tokenInfoDecs;
                // An empty string returned from this method means the password was accepted.
                if (tokenInfoDecs.IsError)
                {
                    errorResult = "Failed to verify your Sabre password. Try again and contact Example IT Help Desk (555) 010-0100 if the problem persists.";
                    _logger.LogError(tokenInfoDecs.Error, "GetSabreAccountValidationErrorAsync");
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation through the token gets its own message, separate from other errors.
                _logger.LogError(ex, "Canceled Exception", "GetSabreAccountValidationErrorAsync");
                errorResult = "The Sabre password Auth request was canceled or timed out.";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to verify or get SABRE token", "GetSabreAccountValidationErrorAsync");
                errorResult = "An error has been thrown while trying to verify your Sabre password. Try again and contact the IT Help Desk (555) 010-0100 if the problem persists.";
            }

            return errorResult;
        }

        public async Task<string> GetRESAccountValidationErrorAsync(CancellationToken cancelToken, string empNumber, string dalvinorPassword, string resPassword)
        {
            var validationError = string.Empty;

            try
            {
                var cookieContainer = new CookieContainer();
                var tokenInfoSabre = await _tokenService.GetTascResTokenAsync(empNumber, dalvinorPassword, empNumber, resPassword, cookieContainer, cancelToken);
                // Works the same way as the validation above, but the token info is not kept on
                // this service.
                if (tokenInfoSabre.IsError)
                {
                    validationError = "Failed to verify your RES password. Try again and contact Example IT Help Desk (555) 010-0100 if the problem persists.";
                    _logger.LogError(tokenInfoSabre.Error, "GetRESAccountValidationErrorAsync");
                }
            }
            catch (OperationCanceledException ex)
            {
                _logger.LogError(ex, "Canceled Exception", "GetRESAccountValidationErrorAsync");
                validationError = "The RES password Auth request was canceled or timed out.";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to verify or get RES token", "GetRESAccountValidationErrorAsync");
                validationError = "An error has been thrown while trying to verify your RES password. Try again and contact the IT Help Desk (555) 010-0100 if the problem persists.";
            }

            // Empty when the token service reported no error and nothing was thrown.
            return validationError;
        }

        public void InitializePCAWrapper()
        {
            // The wrapper is given this service's logger and then initialized; InitAuth and
            // SignInADFSAsync call this only after loading environment values.
            _pcaWrapper.Log = _logger;
            _pcaWrapper.InitializePCAWrapper();
        }

        public void ClearService()
        {
            // Only the in-memory account is cleared; the saved account, the wrapper's cache and
            // the environment values remain.
            _userAccount = null;
        }
    }
}
