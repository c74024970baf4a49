/*
 * Verifies a user's RES password with the authorization service and keeps it in the stored user
 * account. SaveRESCreds handles a newly typed password. It checks connectivity, a non-empty value
 * and an existing account, then ValidateAndLocalStoreRESCredsAsync asks
 * GetRESAccountValidationErrorAsync for an error text and saves the password only when that text
 * is null or empty. ValidateExistingRESCredsAsync re-checks the password already on the account
 * and wipes it from storage when it is rejected. Failures reach the UI through
 * ValidationErrorMessage, and each service call gets a token that cancels after two minutes.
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

public class RESCredsViewModel : ViewModelBase
{
    private readonly IUserAccountService _userAccountService;
    private readonly IAuthorizationService _authService;
    /// <summary>
    /// Shared by both validation paths; each builds its own CancellationTokenSource from it, so
    /// every call gets a fresh two-minute limit.
    /// </summary>
    private readonly TimeSpan _requestTimeout = TimeSpan.FromMinutes(2);
    private readonly IInternetStateProvider _internetState;
    /// <summary>
    /// Empty after a passing validation, the service's error text after a rejection, or the generic
    /// message after an input, account or exception failure; the offline early returns leave it
    /// unchanged.
    /// </summary>
    public string ValidationErrorMessage { get; set; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="RESCredsViewModel" /> class.
    /// </summary>
    /// <param name="mainPageNavigationWrapper">The main page navigation wrapper.</param>
    /// <param name="dataSyncClient">The data synchronize client.</param>
    /// <param name="preferencesService">The preferences service.</param>
    /// <param name="applicationLifeCycleState">Application life cycle state.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="userAccountService">The user account service.</param>
    /// <param name="authService">The authorization service.</param>
    /// <param name="internetState">The internet state provider.</param>
    /// <param name="userConfigurationService">The user configuration service.</param>
    public RESCredsViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper, IDataSyncClient dataSyncClient,
            IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState,
            ILogger logger, IUserAccountService userAccountService, IAuthorizationService authService,
            IInternetStateProvider internetState, IUserConfigurationService userConfigurationService)
        : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger,
            userConfigurationService)
    {
        _userAccountService = userAccountService;
        _authService = authService;
        _internetState = internetState;
    }

    /// <summary>
    ///     Saves the RES creds.
    /// </summary>
    /// <param name="resPassword">The RES password.</param>
    /// <returns>A Task.</returns>
    public async Task SaveRESCreds(string resPassword)
    {
        // When offline, returns without setting ValidationErrorMessage, so the caller still sees
        // whatever message was there before.
        if (!_internetState.IsOnline)
        {
            return;
        }

        // A null or empty password is rejected before any account lookup or network call.
        if (string.IsNullOrEmpty(resPassword))
        {
            ValidationErrorMessage =
                "Failed to verify your RES password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
            Logger.LogCustomEventToAppInsights("Res password is empty");

            return;
        }

        // Any exception from the lookup or the validation is logged and turned into the generic
        // message, so failures surface only through ValidationErrorMessage.
        try
        {
            var userAccount = await GetUserAccountAsync();

            // Without a stored account there is no employee number or primary password to validate
            // the RES password against.
            if (userAccount is null)
            {
                ValidationErrorMessage =
                    "Failed to verify your RES password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";

                return;
            }

            // The callee checks connectivity again and clears ValidationErrorMessage itself before
            // calling the service.
            await ValidateAndLocalStoreRESCredsAsync(userAccount, resPassword);
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Error saving SABRE creds.");
            ValidationErrorMessage =
                "Failed to verify your RES password. Try again and contact the IT Help Desk (555) 010-0199 if the problem persists.";
        }
    }

    /// <summary>
    ///     Gets the user account asynchronous.
    /// </summary>
    /// <returns>Async <see cref="UserAccount" />.</returns>
    public async Task<UserAccount?> GetUserAccountAsync()
    {
        // Returns null when the service holds no account; SaveRESCreds treats that as a
        // verification failure.
        return await _userAccountService.GetUserAccountAsync();
    }

    /// <summary>
    ///     Validates the existing RES credentials asynchronous.
    /// </summary>
    /// <param name="userAccout">The user account.</param>
    /// <returns>Async <see cref="bool" />.</returns>
    public async Task<bool> ValidateExistingRESCredsAsync(UserAccount userAccout)
    {
        // Cleared first so that a true result never leaves a stale message from an earlier run.
        ValidationErrorMessage = string.Empty;

        using var cts = new CancellationTokenSource(_requestTimeout);

        // Telemetry records only whether each credential is present, as "True" or "False", never
        // the values themselves.
        Logger.LogCustomEventToAppInsights("Start validate existing RESCreds (expired or changed)",
            new Dictionary<string, string>
            {
                {"IsEmployeeNumberExist", (!string.IsNullOrEmpty(userAccout.EmployeeNumber)).ToString()},
                {"IsDalvinorPasswordExist", (!string.IsNullOrEmpty(userAccout.DalvinorPassword)).ToString()},
                {"IsRESPasswordExist", (!string.IsNullOrEmpty(userAccout.ResPassword)).ToString()}
            });

        // Checks the password already stored on the account; a null or empty result means it
        // passed, and any other text is the message to show.
        var validationResult = await _authService.GetRESAccountValidationErrorAsync(cts.Token,
            userAccout.EmployeeNumber,
            userAccout.DalvinorPassword, userAccout.ResPassword);

        Logger.LogCustomEventToAppInsights("Complete validate existing RESCreds (expired or changed)",
            new Dictionary<string, string>
            {
                {"ValidationErrorMessage", validationResult}
            });

        // On rejection the stored RES password is set to null and the account is saved again, so
        // the rejected value is not kept; the other account fields stay as they were.
        if (!string.IsNullOrEmpty(validationResult))
        {
            ValidationErrorMessage = validationResult;
            userAccout.ResPassword = null;
            await _userAccountService.SetUserAccountAsync(userAccout);
            Logger.LogCustomEventToAppInsights("Clear RES password, RES password validation failed");

            return false;
        }

        return true;
    }

    /// <summary>
    ///     Validates and local store RES credentials asynchronous.
    /// </summary>
    /// <param name="userAccout">The user account.</param>
    /// <param name="resPassword">The RES password.</param>
    private async Task ValidateAndLocalStoreRESCredsAsync(UserAccount userAccout, string resPassword)
    {
        // When offline, returns before ValidationErrorMessage is cleared, so an earlier message
        // remains visible.
        if (!_internetState.IsOnline)
        {
            return;
        }

        ValidationErrorMessage = string.Empty;

        using var cts = new CancellationTokenSource(_requestTimeout);

        Logger.LogCustomEventToAppInsights("Start validate and store RESCreds first time",
            new Dictionary<string, string>
            {
                {"IsEmployeeNumberExist", (!string.IsNullOrEmpty(userAccout.EmployeeNumber)).ToString()},
                {"IsDalvinorPasswordExist", (!string.IsNullOrEmpty(userAccout.DalvinorPassword)).ToString()},
                {"IsRESPasswordExist", (!string.IsNullOrEmpty(resPassword)).ToString()}
            });

        // Validates the candidate password passed in, not the one currently stored on the account.
        var validationResult = await _authService.GetRESAccountValidationErrorAsync(cts.Token,
            userAccout.EmployeeNumber,
            userAccout.DalvinorPassword, resPassword);

        Logger.LogCustomEventToAppInsights("Complete validate existing RESCreds",
            new Dictionary<string, string>
            {
                {"ValidationErrorMessage", validationResult}
            });

        // On rejection the account is left unchanged, so any previously stored RES password
        // survives.
        if (!string.IsNullOrEmpty(validationResult))
        {
            ValidationErrorMessage = validationResult;

            return;
        }

        // The password is written into the account and persisted only after the service returned
        // no error.
        userAccout.ResPassword = resPassword;
        await _userAccountService.SetUserAccountAsync(userAccout);
        Logger.LogCustomEventToAppInsights("Save RESCreds to secure storage");
    }
}
