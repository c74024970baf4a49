using DALVINOR.Inbox.Mobile.Core.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure;

/// <summary>
/// Service for user authorization operations
/// </summary>
public interface IAuthorizationService
{
    #region users account

    /// <summary>
    /// Checks if the user is logged in and have valid authentication tokens.
    /// </summary>
    bool IsLoggedIn { get; }

    /// <summary>
    /// Returns the information about If the employee has only app password (no network password set yet)
    /// </summary>
    UserAccount UserAccount { get; }
    #endregion ends users account
    /// <summary>
    /// Sets the UserCredentials and access tokens for the user. And retrieves authentication tokens once for each for the life time of the app.
    /// </summary>
    /// <param name="employeeNumber">The EmployeeNumber associated with the application account</param>
    /// <param name="dalvinorPassword">The application password associated with the application account</param>
    Task<AccessTokenInfo> SignInADFSAsync(string employeeNumber, string dalvinorPassword);


    /// <summary>
    /// Removes the authentication tokens for the current user i.e removes the AuthenticationResult for the UserAccount in the MSAL Cache
    /// </summary>
    Task RemoveAuthenticationResultFromMsalCache();

    /// <summary>
    /// Retrieve the token for the current user.
    /// </summary>
    Task<AccessTokenInfo> GetTokenInfo();

    /// <summary>
    /// Check if the Sabre account login and password for the current user are valid.
    /// </summary>
    /// <param name="cancelToken">Event to cancel the login process in case it's taking too much time</param>
    /// <param name="empNumber">Employee number</param>
    /// <param name="dalvinorPassword">User DALVINOR password</param>
    /// <param name="sabrePassword">Sabre password</param>
    /// <returns>string.empty if login successfull or the api error message in case login unsuccessfull</returns>
    Task<string> GetSabreAccountValidationErrorAsync(CancellationToken cancelToken, string empNumber, string dalvinorPassword, string sabrePassword);

    /// <summary>
    /// Check if the RES account login and password for the current user are valid.
    /// </summary>
    /// <param name="cancelToken">Event to cancel the login process in case it's taking too much time</param>
    /// <param name="empNumber">Employee number</param>
    /// <param name="dalvinorPassword">User DALVINOR password</param>
    /// <param name="resPassword">Res password</param>
    /// <returns>string.empty if login successfull or the api error message in case login unsuccessfull</returns>
    Task<string> GetRESAccountValidationErrorAsync(CancellationToken cancelToken, string empNumber, string dalvinorPassword, string resPassword);

    /// <summary>
    /// Optimization app startup
    /// </summary>
    void InitializePCAWrapper();

    /// <summary>
    /// stop timer and close DB
    /// </summary>
    void ClearService();

    /// <summary>
    /// Storing access token for apps. 
    /// </summary>
    TokenInfo SabreResVerificationInfo { get; set; }
}
