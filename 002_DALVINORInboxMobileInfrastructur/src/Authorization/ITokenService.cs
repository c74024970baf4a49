using DALVINOR.Inbox.Mobile.Core.Models;
using System.Net;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Authorization;

/// <summary>
/// Obtains employee tokens from the employee number and DALVINOR password, and can also attach DECs
/// or RES credentials. Every method takes an optional cancellation token that defaults to none.
/// </summary>
public interface ITokenService
{
    /// <summary>
    /// Verify employee credentials
    /// </summary>
    /// <param name="employeeNum">Employee Number</param>
    /// <param name="password">DALVINOR Password</param>
    /// <param name="cancellationToken">Cancel operation if needed</param>
    /// <returns>Employee token info</returns>
    Task<TokenInfo> VerifyCredentialsAsync(string employeeNum, string password, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieve the token for the specified resource.
    /// </summary>
    /// <param name="resource">Resource to retrieve the token for.</param>
    /// <param name="employeeNum">The Employee Number associated with the application account</param>
    /// <param name="password">The password associated with the application account</param>
    /// <returns>The Employee token info</returns>
    Task<TokenInfo> GetTokenAsync(string resource, string employeeNum, string password, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieve the token for the specified resource.
    /// </summary>
    /// <param name="employeeNum">The Employee Number associated with the application account</param>
    /// <param name="dalvinorPassword">DALVINOR password for employee</param>
    /// <param name="decsUserId">DECs User Id</param>
    /// <param name="decsPassword">DECs Password</param>
    /// <param name="cancellationToken">Cancel operation if needed</param>
    /// <returns>The Employee token info</returns>
    Task<TokenInfo> GetTascDecsTokenAsync(string employeeNum, string dalvinorPassword, string decsUserId, string decsPassword, CookieContainer cookieContainer, CancellationToken cancellationToken = default);

    /// <summary>
    /// Retrieve the token for the specified resource.
    /// </summary>
    /// <param name="employeeNum">The Employee Number associated with the application account</param>
    /// <param name="dalvinorPassword">DALVINOR password for employee</param>
    /// <param name="resUserId">Res User Id</param>
    /// <param name="resPassword">Res Password</param>
    /// <param name="cancellationToken">Cancel operation if needed</param>
    /// <returns>The Employee token info</returns>
    Task<TokenInfo> GetTascResTokenAsync(string employeeNum, string dalvinorPassword, string resUserId, string resPassword, CookieContainer cookieContainer, CancellationToken cancellationToken = default);
}
