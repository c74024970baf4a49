/*
 * Verifies the user's Sabre password and keeps it as DecsPassword on the stored account, and
 * clears Sabre tokens, cookies and flags on request. SaveSabreCreds checks connectivity, input and
 * account, then picks a validator by IsComingFromMarketplace. It either logs in through
 * DecsLoginAsync, or calls GetSabreAccountValidationErrorAsync and then deletes reserve cookies.
 * Either path stores the password only when the returned error text is null or empty.
 * ValidateExistingSabreCredsAsync re-checks the stored password and wipes it only for an
 * "invalid_grant" result. Outcomes reach the caller through ValidationErrorMessage and
 * SabreResVerificationInfo.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public class SabreCredsViewModel : ViewModelBase
{
    private readonly IUserAccountService _userAccountService;
    private readonly IAuthorizationService _authService;
    private readonly ITokenService _tokenService;
    private readonly ICookieManagerService _cookieManagerService;
    private readonly IInternetStateProvider _internetState;
    /// <summary>
    /// Each validation creates its own CancellationTokenSource from this, giving every auth call a
    /// fresh two-minute limit.
    /// </summary>
    private readonly TimeSpan _requestTimeout = TimeSpan.FromMinutes(2);
    private readonly IPreferencesService _preferencesService;
    private readonly ISabreDecResService _sabreDecResService;
    /// <summary>
    /// Empty after a passing auth-service validation, otherwise the service's error text or the
    /// generic message; offline returns leave it unchanged.
    /// </summary>
    public string ValidationErrorMessage { get; set; }
    /// <summary>
    /// Assigned only when an existing password is rejected with "invalid_grant"; otherwise it keeps
    /// its earlier value.
    /// </summary>
    public TokenInfo SabreResVerificationInfo { get; set; }
    /// <summary>
    /// Set by the caller before SaveSabreCreds to choose the DecsLoginAsync path; reset to false
    /// once that path runs while online.
    /// </summary>
    public bool IsComingFromMarketplace { get; set; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="SabreCredsViewModel" /> class.
    /// </summary>
    /// <param name="mainPageNavigationWrapper">The main page navigation wrapper.</param>
    /// <param name="dataSyncClient">The data synchronize client.</param>
    /// <param name="preferencesService">The preferences service.</param>
    /// <param name="applicationLifeCycleState">Application life cycle state.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="userAccountService">The user account service.</param>
    /// <param name="authService">The authorization service.</param>
    /// <param name="tokenService">The token service.</param>
    /// <param name="cookieManagerService">The cookie manager service.</param>
    /// <param name="internetState">The internet state provider.</param>
    /// <param name="sabreDecResService">The sabre res dec service.</param>
    /// <param name="userConfigurationService">The user configuration service.</param>
    public SabreCredsViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper, IDataSyncClient dataSyncClient,
            IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState,
            ILogger logger, IUserAccountService userAccountService, IAuthorizationService authService,
            ITokenService tokenService, ICookieManagerService cookieManagerService,
            IInternetStateProvider internetState, ISabreDecResService sabreDecResService, IUserConfigurationService userConfigurationService)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger,
            userConfigurationService)
    {
        _userAccountService = userAccountService;
        _authService = authService;
        _tokenService = tokenService;
        _cookieManagerService = cookieManagerService;
        _internetState = internetState;
        _preferencesService = preferencesService;
        _sabreDecResService = sabreDecResService;
    }

    /// <summary>
    ///     Saves the sabre creds.
    /// </summary>
    /// <param name="sabrePassword">The sabre password.</param>
    /// <returns>A Task.</returns>
    public async Task SaveSabreCreds(string sabrePassword)
    {
        // When offline, returns without touching ValidationErrorMessage or
        // IsComingFromMarketplace.
        if (!_internetState.IsOnline)
        {
            return;
        }

        // A null or empty password is rejected before any lookup or network call.
        if (string.IsNullOrEmpty(sabrePassword))
        {
            ValidationErrorMessage =
                "Failed to verify your Sabre password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
            Logger.LogCustomEventToAppInsights("SABRE password is empty");

            return;
        }

        try
        {
            var userAccount = await GetUserAccountAsync();

            // Without a stored account there is no employee number or primary password to validate
            // against.
            if (userAccount is null)
            {
                ValidationErrorMessage =
                    "Failed to verify your Sabre password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";

                return;
            }

            // This path skips both the auth-service validation and the reserve-cookie deletion
            // below.
            if (IsComingFromMarketplace)
            {
                await ValidateSabreDecsPasswordByInboxAPIAsync(sabrePassword, userAccount);

                return;
            }

            await ValidateAndLocalStoreSabreCredsAsync(userAccount, sabrePassword);
            // Runs whenever the store step returns normally, including after a rejected password
            // or its offline early return.
            await _cookieManagerService.DeleteReserveCookies();
        }
        catch (Exception exception)
        {
            // Any exception, from either validator or the cookie deletion, is logged and replaced
            // by the generic message, so failures surface only through ValidationErrorMessage.
            Logger.LogError(exception, "Error saving SABRE creds.");
            ValidationErrorMessage =
                "Failed to verify your Sabre password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
        }
    }

    /// <summary>
    ///     Gets the user account asynchronous.
    /// </summary>
    /// <returns>Async <see cref="UserAccount" />.</returns>
    public async Task<UserAccount?> GetUserAccountAsync()
    {
        // Returns null when the service holds no account; SaveSabreCreds treats that as a
        // verification failure.
        return await _userAccountService.GetUserAccountAsync();
    }

    /// <summary>
    ///     Validates the existing Sabre credentials asynchronous.
    /// </summary>
    /// <param name="userAccout">The user account.</param>
    /// <returns>Async <see cref="bool" />.</returns>
    public async Task<bool> ValidateExistingSabreCredsAsync(UserAccount userAccout)
    {
        // Cleared first so a true result leaves no stale message.
        ValidationErrorMessage = string.Empty;

        using var cts = new CancellationTokenSource(_requestTimeout);

        // Telemetry records only whether each credential is present, never the values.
        Logger.LogCustomEventToAppInsights("Start validate existing SabreCreds (expired or changed)", new Dictionary<string, string>
        {
            {"IsEmployeeNumberExist", (!string.IsNullOrEmpty(userAccout.EmployeeNumber)).ToString()},
            {"IsDalvinorPasswordExist", (!string.IsNullOrEmpty(userAccout.DalvinorPassword)).ToString()},
            {"IsDecPasswordExist", (!string.IsNullOrEmpty(userAccout.DecsPassword)).ToString()}
        });

        // Checks the DecsPassword already stored on the account; a null or empty result means it
        // passed.
        var validationResult = await _authService.GetSabreAccountValidationErrorAsync(cts.Token,
            userAccout.EmployeeNumber,
            userAccout.DalvinorPassword, userAccout.DecsPassword);

        Logger.LogCustomEventToAppInsights("Complete validate existing SabreCreds (expired or changed)",
            new Dictionary<string, string>
            {
                {"ValidationErrorMessage", validationResult}
            });

        if (!string.IsNullOrEmpty(validationResult))
        {
            ValidationErrorMessage = validationResult;

            // Only an "invalid_grant" error clears the stored password and publishes the
            // verification info; any other error still returns false but keeps the password
            // stored.
            if (_authService.SabreResVerificationInfo.Error == "invalid_grant")
            {
                SabreResVerificationInfo = _authService.SabreResVerificationInfo;

                // Nulling the password and saving the account removes the rejected value from
                // storage.
                userAccout.DecsPassword = null;
                await _userAccountService.SetUserAccountAsync(userAccout);
                Logger.LogCustomEventToAppInsights("Clear Dec password, Dec password validation failed");
            }


            return false;
        }

        return true;
    }

    /// <summary>
    ///     Validates the sabre decs password by inbox API asynchronous.
    /// </summary>
    /// <param name="decsPassword">The decs password.</param>
    /// <param name="userAccount">The user account.</param>
    public async Task ValidateSabreDecsPasswordByInboxAPIAsync(string? decsPassword, UserAccount userAccount)
    {
        // When offline, returns before IsComingFromMarketplace is reset, so the next
        // SaveSabreCreds call takes this path again.
        if (!_internetState.IsOnline)
        {
            return;
        }
        // The null-forgiving operator only silences the nullable warning; a null value is still
        // passed through. A null or empty response means the login succeeded.
        var errorResponse = await _sabreDecResService.DecsLoginAsync(decsPassword!);

        // Only a successful login writes the password into the account and persists it.
        if (string.IsNullOrEmpty(errorResponse))
        {
            userAccount.DecsPassword = decsPassword;

            await _userAccountService.SetUserAccountAsync(userAccount);
            Logger.LogCustomEventToAppInsights("Save SabreCreds to secure storage");
        }
        else
        {
            // On failure the account is left unchanged and the service's text becomes the message.
            ValidationErrorMessage = errorResponse;
        }

        // Reset after either outcome, so the next save uses the auth-service path unless the
        // caller sets the flag again.
        IsComingFromMarketplace = false;
    }


    /// <summary>
    ///     Validates and local store Sabre credentials asynchronous.
    /// </summary>
    /// <param name="userAccount">The user account.</param>
    /// <param name="sabrePassword">The sabre password.</param>
    private async Task ValidateAndLocalStoreSabreCredsAsync(UserAccount userAccount, string sabrePassword)
    {
        // When offline, returns before ValidationErrorMessage is cleared, so an earlier message
        // remains visible.
        if (!_internetState.IsOnline)
        {
            return;
        }

        ValidationErrorMessage = string.Empty;

        using var cts = new CancellationTokenSource(_requestTimeout);

        Logger.LogCustomEventToAppInsights("Start validate and store SabreCreds first time", new Dictionary<string, string>
        {
            {"IsEmployeeNumberExist", (!string.IsNullOrEmpty(userAccount.EmployeeNumber)).ToString()},
            {"IsDalvinorPasswordExist", (!string.IsNullOrEmpty(userAccount.DalvinorPassword)).ToString()},
            {"IsDecPasswordExist", (!string.IsNullOrEmpty(sabrePassword)).ToString()}
        });

        // Validates the candidate password, not the one currently stored on the account.
        var validationResult = await _authService.GetSabreAccountValidationErrorAsync(cts.Token,
            userAccount.EmployeeNumber, userAccount.DalvinorPassword,
            sabrePassword);

        Logger.LogCustomEventToAppInsights("Complete validate existing SabreCreds", new Dictionary<string, string>
        {
            {"ValidationErrorMessage", validationResult}
        });

        // On rejection the account is not modified, so a previously stored password survives.
        if (!string.IsNullOrEmpty(validationResult))
        {
            ValidationErrorMessage = validationResult;

            return;
        }

        // Stored and persisted only after the service returned no error.
        userAccount.DecsPassword = sabrePassword;

        await _userAccountService.SetUserAccountAsync(userAccount);
        Logger.LogCustomEventToAppInsights("Save SabreCreds to secure storage");
    }

    /// <summary>
    /// Deletes the stored token synchronously, then awaits the cookie cleanup; the stored password
    /// is left in place.
    /// </summary>
    public async Task ClearAllSABREData()
    {
        Logger.LogCustomEventToAppInsights("Delete Sabre token and cookies if found in sabre");

        _userAccountService.DeleteSabreToken();
        await _cookieManagerService.DeleteCookiesIfFoundInSabre();
    }

    /// <summary>
    /// Contains no await, so it completes synchronously; it removes only the encrypted password
    /// through the account service.
    /// </summary>
    public async Task ClearAllSABREDataFromMarketplace()
    {
        Logger.LogCustomEventToAppInsights("Delete encripted Sabre password and cookies if found in marketplace");

        _userAccountService.DeleteEncryptedSabrePassword();
    }

    /// <summary>
    /// Writes true under the preference key "needSABREReset"; nothing in this class reads or resets
    /// it.
    /// </summary>
    public void MarkExecutionSABREResetScript()
    {
        _preferencesService.Set("needSABREReset", true);
    }
}
