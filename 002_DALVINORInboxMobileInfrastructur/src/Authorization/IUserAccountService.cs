using DALVINOR.Inbox.Mobile.Core.Models;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Authorization;

/// <summary>
/// Keeps the user account and Sabre token info in secure device storage. The delete methods report
/// success as a bool rather than throwing.
/// </summary>
public interface IUserAccountService
{
    /// <summary>
    /// Get stored user account from the secure device storage.
    /// </summary>
    /// <returns>user account</returns>
    Task<UserAccount> GetUserAccountAsync();

    /// <summary>
    /// Sets User Account
    /// </summary>
    /// <param name="userAccount">UserAccount</param>
    /// <returns>the task for execution</returns>
    Task SetUserAccountAsync(UserAccount userAccount);

    /// <summary>
    /// Get stored sabre token info from the secure device storage.
    /// </summary>
    /// <returns>sabre token info</returns>
    Task<TokenInfo> GetSabreTokenInfoAsync();

    /// <summary>
    /// Sets sabre token info in the device secured storage.
    /// </summary>
    /// <returns>the task for execution</returns>
    Task SetSabreTokenInfoAsync(TokenInfo tokenInfo);

    /// <summary>
    /// Removes information about the user account
    /// </summary>
    Task RemoveUserAccountAsync();


    /// <summary>
    /// Remove sabre token from both file and Preferences
    /// </summary>
    /// <returns>boolean whether it's done successfully</returns>
    bool DeleteSabreToken();


    /// <summary>
    /// Remove encrypted sabre password from both file and Preferences
    /// </summary>
    /// <returns>boolean whether it's done successfully</returns>
    bool DeleteEncryptedSabrePassword();
}
