/*
 * Keeps the user's session and the Sabre token as JSON in platform secure storage, each under its
 * own key. Reading accepts either plain JSON or a base64 value that is decrypted with AES_KEY
 * through CryptoHelper. A decrypted value is written back as plain JSON, so the next read takes
 * the JSON path. The last session or token read is held in a field, and some failure paths return
 * it. Writing serializes the given object as it is, and every failure is logged rather than
 * thrown.
 */
using System.Text.Json;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Helpers;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class UserAccountService : IUserAccountService
{
    private readonly ILogger _logger;
    private UserAccount? _userSession;
    private TokenInfo? _tokenInfo;
    private EnvironmentType _latestEnvironment;

    private IPreferencesService _preferencesService;
    private const string LATEST_ENVIRONMENT_STORAGE_KEY = "DALVINOR_LAST_ENVIRONMENT";
    private const string AES_KEY = "REPLACE_WITH_AES_KEY";
    private const string USER_SESSION_STORAGE_KEY = "DALVINOR_SessionId_63F6F97C-A628-4916-B284-DCB5C11802E9";
    private string SABRE_STORAGE_KEY = $"DALVINOR_SABRE_63F6F97C-A628-4916-B284-DCB5C11802E9";

    public UserAccountService(ILogger logger,IPreferencesService preferencesService)
    {
        _logger = logger;
        _preferencesService = preferencesService;
        // CryptoHelper.Logger is set through the type name, so the most recently constructed
        // service decides which logger CryptoHelper uses.
        CryptoHelper.Logger = _logger;
    }
    public async Task<UserAccount?> GetUserAccountAsync()
    {
        string? decrypted = null;
        string? storageValue;
        try
        {
            storageValue = await Task.Run(() => SecureStorage.Default.GetAsync(USER_SESSION_STORAGE_KEY).GetAwaiter().GetResult());
            // On a first launch with a stored session present, all secure storage is cleared,
            // including the Sabre token and "sabre-pass", and the method returns null. This method
            // does not clear the isFirstTimeLaunch preference itself.
            if (_preferencesService.Get("isFirstTimeLaunch", true) && !String.IsNullOrEmpty(storageValue))
            {
                storageValue = await SecureStorage.Default.GetAsync(USER_SESSION_STORAGE_KEY).ConfigureAwait(false);
                SecureStorage.Default.RemoveAll();
                SecureStorage.RemoveAll();
                storageValue = null;
            }
            if (string.IsNullOrEmpty(storageValue))
            {
                _logger.LogCustomEventToAppInsights("GetUserAccountAsync storage value null", new Dictionary<string, string>
                {
                    { "StackTrace", Environment.StackTrace}

                });
                return null;
            }
            // A value that is valid base64 but not valid JSON is treated as the encrypted form.
            // Valid JSON goes straight to deserialization below.
            var isbase64 = CryptoHelper.IsBase64Valid(storageValue);
            var isJsonValid = CryptoHelper.IsValidJson(storageValue);
            if (isbase64 && !isJsonValid)
            {
                decrypted = CryptoHelper.Decrypt(AES_KEY, storageValue);
                _userSession = System.Text.Json.JsonSerializer.Deserialize<UserAccount>(decrypted);
                if(_userSession is null)
                {
                    await SecureStorage.Default.SetAsync(USER_SESSION_STORAGE_KEY, null);
                    _logger.LogWarning("GetUserAccountAsync: _userSession is null", nameof(GetUserAccountAsync));
                    return null;
                }
                // Each password field is decrypted on its own, and only when it is non-empty and
                // valid base64. A field that is not valid base64 is left as it is.
                if (!(String.IsNullOrEmpty(_userSession.DalvinorPassword)) && CryptoHelper.IsBase64Valid(_userSession.DalvinorPassword))
                {
                    _userSession.DalvinorPassword = CryptoHelper.Decrypt(AES_KEY, _userSession.DalvinorPassword);
                }
                if (!(String.IsNullOrEmpty(_userSession.DecsPassword)) && CryptoHelper.IsBase64Valid(_userSession.DecsPassword))
                {
                    _userSession.DecsPassword = CryptoHelper.Decrypt(AES_KEY, _userSession.DecsPassword);
                }
                if (!(String.IsNullOrEmpty(_userSession.ResPassword)) && CryptoHelper.IsBase64Valid(_userSession.ResPassword))
                {
                    _userSession.ResPassword = CryptoHelper.Decrypt(AES_KEY, _userSession.ResPassword);
                }
                var _sessionSerialized = System.Text.Json.JsonSerializer.Serialize(_userSession);
                // Writing the decrypted session back as JSON means the next call skips decryption.
                await SecureStorage.Default.SetAsync(USER_SESSION_STORAGE_KEY, _sessionSerialized);
                _logger.LogWarning($"GetUserAccountAsync: _sessionSerialized is {_sessionSerialized is null}", nameof(GetUserAccountAsync));

            }

            // After the decrypt branch isJsonValid is still false, so the else returns the session
            // just decrypted. A value that is neither base64 nor JSON also lands there and returns
            // whatever session the field held from an earlier call.
            if (isJsonValid)
            {
                _userSession = System.Text.Json.JsonSerializer.Deserialize<UserAccount>(storageValue);
            }
            else
            {

                return _userSession;
            }

            return _userSession;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when getting user account.", nameof(GetUserAccountAsync));
            // Returns the field rather than null, so a failed read can still yield a session
            // assigned earlier, possibly by a previous call.
            return _userSession;
        }
    }

    /// <summary>
    /// Stores the account as plain JSON; a null account is stored as the JSON text null.
    /// </summary>
    public async Task SetUserAccountAsync(UserAccount? userAccount)
    {
        try
        {
            var sessionToSave = System.Text.Json.JsonSerializer.Serialize(userAccount);
            await SecureStorage.Default.SetAsync(USER_SESSION_STORAGE_KEY, sessionToSave).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when setting user account.", nameof(SetUserAccountAsync));
        }
    }

    /// <summary>
    /// Removes the session only when one is stored. The Sabre token and the "sabre-pass" entry are
    /// left in place.
    /// </summary>
    public async Task RemoveUserAccountAsync()
    {
        try
        {
            var sessionToSave = await SecureStorage.Default.GetAsync(USER_SESSION_STORAGE_KEY).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(sessionToSave))
            {
                SecureStorage.Default.Remove(USER_SESSION_STORAGE_KEY);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when removing user account.", nameof(RemoveUserAccountAsync));
        }
    }

    /// <summary>
    /// Same read path as GetUserAccountAsync, but without the first-launch wipe or per-field
    /// decryption. On an exception it returns null rather than the cached token.
    /// </summary>
    public async Task<TokenInfo?> GetSabreTokenInfoAsync()
    {
        string? decrypted = null;
        string? storageValue;

        try
        {
            storageValue = await SecureStorage.Default.GetAsync(SABRE_STORAGE_KEY);

            if (string.IsNullOrEmpty(storageValue))
            {
                return null;
            }
            var isbase64 = CryptoHelper.IsBase64Valid(storageValue);
            var isJsonValid = CryptoHelper.IsValidJson(storageValue);
            if (isbase64 && !isJsonValid)
            {
                decrypted = CryptoHelper.Decrypt(AES_KEY, storageValue);
                _tokenInfo = System.Text.Json.JsonSerializer.Deserialize<TokenInfo>(decrypted);
                if(_tokenInfo is null)
                {
                    await SecureStorage.Default.SetAsync(SABRE_STORAGE_KEY, null);
                    return null;
                }
                var serSabreToken = System.Text.Json.JsonSerializer.Serialize(_tokenInfo);
                await SecureStorage.Default.SetAsync(SABRE_STORAGE_KEY, serSabreToken);
            }
            if (isJsonValid)
            {
                _tokenInfo = System.Text.Json.JsonSerializer.Deserialize<TokenInfo>(storageValue);
            }
            else
            {
                return _tokenInfo;
            }


            return _tokenInfo;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when getting user sabre token info.", nameof(GetSabreTokenInfoAsync));
            return null;
        }
    }

    public async Task SetSabreTokenInfoAsync(TokenInfo? tokenInfo)
    {
        try
        {
            var tokenInfoToSave = JsonSerializer.Serialize(tokenInfo);
            await SecureStorage.Default.SetAsync(SABRE_STORAGE_KEY, tokenInfoToSave).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when setting user sabre token info.", nameof(SetSabreTokenInfoAsync));
        }
    }

    /// <summary>
    /// Returns the result of SecureStorage's Remove, which reports whether an entry was removed.
    /// </summary>
    public bool DeleteSabreToken()
    {
        return SecureStorage.Default.Remove(SABRE_STORAGE_KEY);
    }

    /// <summary>
    /// Removes the entry that SabreDecResService.DecsLoginAsync writes after a successful DECS
    /// login.
    /// </summary>
    public bool DeleteEncryptedSabrePassword()
    {
        return SecureStorage.Default.Remove("sabre-pass");
    }
}
