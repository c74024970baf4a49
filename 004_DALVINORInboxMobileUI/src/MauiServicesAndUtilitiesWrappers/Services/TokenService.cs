/*
 * Obtains OAuth access tokens with the resource-owner password grant, first from the configured
 * authority and then, for the TASC DECS and RES sites, from TASC's own token endpoints. The TASC
 * flows run in a fixed order. GetTokenAsync first gets a token for the shared TASC resource and
 * saves it through the user-account service. That token is then sent as the Authorization header
 * when the site-specific user id and password are exchanged for a self-issued token. Every request
 * ends in the private RequestTokenAsync overload that takes an HttpClient, which catches all
 * exceptions and wraps success, protocol errors and exceptions in a TokenInfo. Telemetry events
 * record only whether values are present.
 */
using System.Net;
using System.Net.Http.Headers;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using IdentityModel.Client;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class TokenService : ITokenService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger _logger;
    private readonly IUserAccountService _userAccountService;
    private readonly IPreferencesService _preferencesService;
    // Read on each request: the environment's settings are assigned at start-up and again at
    // sign-in, after this singleton may have been created.
    public string USER_DOMAIN_NAME => MsalConfiguration.USER_DOMAIN_NAME;
    private string _tokenAddress => $"{MsalConfiguration.AUTHORITY}/oauth2/token";
    private string _clientId => MsalConfiguration.CLIENT_ID;
    /// <summary>
    /// Resource for the first-stage token that both GetTascDecsTokenAsync and GetTascResTokenAsync
    /// request before their site-specific exchange.
    /// </summary>
    private string _tascResourceId = $"https://tasc.example";
    private string _tascBaseUrl => MsalConfiguration.SABRE_TASK_BASE_URL;
    private string _tascDecsTokenPath = $"/tokenDecs";
    private string _tascResTokenPath = $"/tokenRes";
    /// <summary>
    /// Sent as the resource of the DECS self-issued token request. RequestTokenAsync also compares
    /// it by exact equality to choose DECS-specific log messages.
    /// </summary>
    private string _tascDecsResourceId = $"https://tasc.example/decs";
    private string _tascResResourceId = $"https://tasc.example/res";

    public TokenService(ILogger logger, IHttpClientFactory httpClientFactory, 
        IUserAccountService userAccountService, IPreferencesService preferencesService)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
        _userAccountService = userAccountService;
        _preferencesService = preferencesService;
    }

    /// <summary>
    /// If the shared TASC token cannot be obtained, that error result is returned unchanged.
    /// Otherwise the DECS self-issued result is returned; a failed one is logged as an error but
    /// still returned.
    /// </summary>
    public async Task<TokenInfo> GetTascDecsTokenAsync(string employeeNum, string dalvinorPassword, string decsUserId, string decsPassword, CookieContainer cookieContainer, CancellationToken cancellationToken = default)
    {
        _logger.LogCustomEventToAppInsights("Start get token for TASC Sabre site", new Dictionary<string, string>
        {
            {"IsEmployeeNumberExist", (!String.IsNullOrEmpty(employeeNum)).ToString()},
            {"IsDalvinorPasswordExist", (!String.IsNullOrEmpty(dalvinorPassword)).ToString()},
            {"IsDescPasswordExist", (!String.IsNullOrEmpty(decsPassword)).ToString()},
            {"TascResourceId", _tascResourceId}
        });
        var sabreResult = await GetTokenAsync(_tascResourceId, employeeNum, dalvinorPassword, cancellationToken);
        _logger.LogCustomEventToAppInsights("Complete get token for TASC Sabre site", new Dictionary<string, string>
        {
            {"TASCSabreTokenExist", (!String.IsNullOrEmpty(sabreResult.Token)).ToString()},
            {"TascResourceId", _tascResourceId}
            
        });
        if (sabreResult.IsError)
        {
            _logger.LogCustomEventToAppInsights("Failed to get token for TASC Sabre site", null);
            return sabreResult;
        }

        // The self-issue address is the TASC base URL with the DECS path appended: a base of "X"
        // gives "X/tokenDecs".
        var tascDecsSelfIssueTokenUrl = $"{_tascBaseUrl}{_tascDecsTokenPath}";
        _logger.LogCustomEventToAppInsights("Start Request TascSelfIssued Token", new Dictionary<string, string>
        {
            {"TascResourceId", tascDecsSelfIssueTokenUrl}
        });
        var tascDecsResult = await RequestTascSelfIssuedTokenAsync(tascDecsSelfIssueTokenUrl, _tascDecsResourceId, sabreResult, decsUserId, decsPassword, cookieContainer, cancellationToken);
        _logger.LogCustomEventToAppInsights("Complete Request TascSelfIssued Token", new Dictionary<string, string>
        {
            {"tascSelfIssuedTokenExist", (!String.IsNullOrEmpty(tascDecsResult.Token)).ToString()},
            {"TascResourceId", tascDecsSelfIssueTokenUrl}
        });
        if (tascDecsResult.IsError)
        {
            _logger.LogError($"Get token for TASC Sabre site with error", $"{nameof(GetTascDecsTokenAsync)}");
        }

        return tascDecsResult;
    }
    
    /// <summary>
    /// Same two-stage flow as GetTascDecsTokenAsync, but with the RES path, resource and
    /// credentials, and without logging a failed final result.
    /// </summary>
    public async Task<TokenInfo> GetTascResTokenAsync(string employeeNum, string dalvinorPassword, string resUserId, string resPassword, CookieContainer cookieContainer, CancellationToken cancellationToken = default)
    {
        _logger.LogCustomEventToAppInsights("Start get token for Tasc Res site", new Dictionary<string, string>
        {
            {"IsEmployeeNumberExist", (!String.IsNullOrEmpty(employeeNum)).ToString()},
            {"IsDalvinorPasswordExist", (!String.IsNullOrEmpty(dalvinorPassword)).ToString()},
            {"IsRESPasswordExist", (!String.IsNullOrEmpty(resPassword)).ToString()},
            {"TascResourceId", _tascResourceId}
        });
        var sabreResult = await GetTokenAsync(_tascResourceId, employeeNum, dalvinorPassword, cancellationToken);
        _logger.LogCustomEventToAppInsights("Complete get token for TASC RES site", new Dictionary<string, string>
        {
            {"IsRESPasswordExist", (!String.IsNullOrEmpty(sabreResult.Token)).ToString()},
            {"TascResourceId", _tascResourceId}
            
        });
        if (sabreResult.IsError)
        {
            return sabreResult;
        }

        var tascResSelfIssueTokenUrl = $"{_tascBaseUrl}{_tascResTokenPath}";
        _logger.LogCustomEventToAppInsights("Start Request TascRESSelfIssued Token", new Dictionary<string, string>
        {
            {"TascResourceId", tascResSelfIssueTokenUrl}
        });
        return await RequestTascSelfIssuedTokenAsync(tascResSelfIssueTokenUrl, _tascResResourceId, sabreResult, resUserId, resPassword, cookieContainer, cancellationToken);
    }

    /// <summary>
    /// Only a successful token is stored as the Sabre token. A failed one is returned without
    /// overwriting what was saved before.
    /// </summary>
    public async Task<TokenInfo> GetTokenAsync(string resource, string employeeNum, string password, CancellationToken cancellationToken = default)
    {
        var tokenInfo = await RequestTokenAsync(resource, employeeNum, password, cancellationToken).ConfigureAwait(false);
        if (!tokenInfo.IsError)
        {
            await _userAccountService.SetSabreTokenInfoAsync(tokenInfo).ConfigureAwait(false);
        }
        else
        {
            _logger.LogError("Request token for Sabre isError", $"{nameof(GetTokenAsync)}");
        }

        return tokenInfo;
    }

    /// <summary>
    /// Passes no resource, so the request checks the credentials against the authority alone, and
    /// the result is not stored.
    /// </summary>
    public async Task<TokenInfo> VerifyCredentialsAsync(string employeeNum, string password, CancellationToken cancellationToken = default)
    {
        return await RequestTokenAsync(null, employeeNum, password, cancellationToken).ConfigureAwait(false);
    }

    private async Task<TokenInfo> RequestTokenAsync(string resource, string employeeNum, string password, CancellationToken cancellationToken)
    {
        string resolvedEmployeeNumber = employeeNum;
        // Appends the domain unless the name already ends with it. For example, "12345" becomes
        // "12345@" followed by the domain, while a name that already carries the domain is sent
        // unchanged.
        if (!resolvedEmployeeNumber.EndsWith(USER_DOMAIN_NAME))
        {
            resolvedEmployeeNumber = $"{resolvedEmployeeNumber}@{USER_DOMAIN_NAME}";
        }

        // A fresh client from the factory is disposed when the request completes.
        using var client = _httpClientFactory.CreateHttpClient();
        return await RequestTokenAsync(client, _tokenAddress, resource, resolvedEmployeeNumber, password, cancellationToken);
    }
    
    /// <summary>
    /// Shared by the authority request and the TASC self-issue request. The caller supplies the
    /// client, so any Authorization header or cookies configured on it go along with the password
    /// grant.
    /// </summary>
    private async Task<TokenInfo> RequestTokenAsync(HttpClient client, string tokenAddress, string resource, string userName, string password, CancellationToken cancellationToken)
    {
        TokenInfo result;
        try
        {
            var request = new PasswordTokenRequest
            {
                Address = tokenAddress,
                ClientId = _clientId,
                UserName = userName,
                Password = password
            };
            // AddOptional leaves the parameter out when resource is null, which is how
            // VerifyCredentialsAsync sends a plain credential check.
            request.Parameters.AddOptional("resource", resource);
            _logger.LogCustomEventToAppInsights("Start RequestToken auth/desc/res", new Dictionary<string, string>
            {
                {"IsEmployeeNumberExist", (!String.IsNullOrEmpty(userName)).ToString()},
                {"IsPasswordExist", (!String.IsNullOrEmpty(password)).ToString()},
                {"ResourceId", tokenAddress}
            });
            var tokenResponse = await client.RequestPasswordTokenAsync(request, cancellationToken);
            // Every error path below sets the needSABREReset preference, because the final if/else
            // always runs one of its arms. The earlier checks only add more specific log entries.
            if (tokenResponse.IsError)
            {
                // Matched against this exact error text, so a cancellation reported with other
                // wording does not get the cancellation log entry.
                if(tokenResponse.Error == "A task was canceled.")
                {
                    _preferencesService.Set("needSABREReset", true);
                    _logger.LogError(tokenResponse.Exception, $"SABRE task was canceled. -- {tokenResponse.Error}", $"{nameof(RequestTokenAsync)}");
                }

                if (tokenResponse.Error == "invalid_grant")
                {
                    _logger.LogError(tokenResponse.Exception, "SABRE invalid_grant -- " + tokenResponse.Error, $"{nameof(RequestTokenAsync)}");
                }

                if (resource?.Contains("/decs") == true)
                {
                    _preferencesService.Set("needSABREReset", true);
                    _logger.LogError(tokenResponse.Exception, $"SABRE token responce error -- {tokenResponse.Error}", $"{nameof(RequestTokenAsync)}");
                }
                if (resource?.Contains("/res") == true)
                {
                    _preferencesService.Set("needSABREReset", true);
                    _logger.LogError(tokenResponse.Exception, "RES token responce error -- " + tokenResponse.Error, $"{nameof(RequestTokenAsync)}");
                }
                else 
                {
                    _preferencesService.Set("needSABREReset", true);
                    _logger.LogError(tokenResponse.Exception, "Auth token responce error -- " + tokenResponse.Error, $"{nameof(RequestTokenAsync)}");
                }
            }

            // These checks use exact equality with the TASC resource ids rather than substrings,
            // so they match only the resources passed by the self-issue requests.
            if (resource == _tascDecsResourceId && tokenResponse.IsError)
            {
                _logger.LogError($"Request token for Sabre DECS was failed", $"{nameof(RequestTokenAsync)}");
            }

            if (resource == _tascResResourceId && tokenResponse.IsError)
            {
                _logger.LogError($"Request token for RES was failed", $"{nameof(RequestTokenAsync)}");
            }
            
            // The longer ErrorDescription is preferred over the short error code when the server
            // sends both.
            result = new TokenInfo
            {
                Resource = resource,
                Token = tokenResponse.AccessToken,
                TokenType = tokenResponse.TokenType,
                IsError = tokenResponse.IsError,
                Error = tokenResponse.ErrorDescription ?? tokenResponse.Error,
                Exception = tokenResponse.Exception
            };
        }
        catch (Exception exception)
        {
            if (resource == _tascDecsResourceId)
            {
                _logger.LogError(exception, "Unable to verify or get SABRE token --- " + exception.Message, $"{nameof(RequestTokenAsync)}");
            }
            else if(resource == _tascResResourceId)
            {
                _logger.LogError(exception, "Unable to verify or get RES token --- " + exception.Message, $"{nameof(RequestTokenAsync)}");
                _logger.LogError(string.Empty, $"{nameof(RequestTokenAsync)}");
            }

            // Any exception, including cancellation, becomes an error TokenInfo carrying the
            // exception, so this method returns instead of throwing.
            result = new TokenInfo
            {
                Resource = resource,
                IsError = true,
                Error = exception.Message,
                Exception = exception
            };
        }

        return result;
    }

    /// <summary>
    /// Uses the first-stage token's type and value as the Authorization header, and passes the
    /// caller's cookie container to the factory that builds the client.
    /// </summary>
    private async Task<TokenInfo> RequestTascSelfIssuedTokenAsync(string tascSelfIssueTokenUrl, string tascSelfIssueResourceId, TokenInfo tascSabreToken, string userId, string password, CookieContainer cookieContainer, CancellationToken cancellationToken = default)
    {
        using var httpClient = _httpClientFactory.CreateHttpClient(cookieContainer);
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tascSabreToken.TokenType, tascSabreToken.Token);
        return await RequestTokenAsync(httpClient, tascSelfIssueTokenUrl, tascSelfIssueResourceId, userId, password, cancellationToken);
    }
}
