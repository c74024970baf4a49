using DALVINOR.Inbox.Mobile.Infrastructure.ApiClientCustomization;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Authorization;

/// <summary>
/// DECs sign-in and password decryption both return plain strings to the caller.
/// </summary>
public interface ISabreDecResService
{
    /// <summary>
    /// Login to Sabre DECs
    /// </summary>
    /// <param name="decPassword">Sabre DEC Password</param>
    Task<string> DecsLoginAsync(string decPassword);

    /// <summary>
    /// Get decrypted Decs password by encrypted value.
    /// </summary>
    /// <param name="encryptedPassword">Encrypted DECs password</param>
    Task<string> GetDecryptedDecsPasswordAsync(string encryptedPassword);
}
