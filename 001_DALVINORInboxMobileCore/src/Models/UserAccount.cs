/*
 * A stored account with an employee number, optional passwords, an optional access token and an
 * expiry.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class UserAccount
    {
        public string EmployeeNumber { get; set; }
        public string? DalvinorPassword { get; set; }
        public string? DecsPassword { get; set; }
        public string? ResPassword { get; set; }
        public AccessTokenInfo? AccessTokenInfo { get; set; }
        public DateTimeOffset ExpireDate { get; set; }
        /// <summary>
        /// Both flags count only non-empty passwords; null and empty both mean absent.
        /// </summary>
        public bool ContainsSabreCreds => !string.IsNullOrEmpty(DecsPassword);
        public bool ContainsRESCreds => !string.IsNullOrEmpty(ResPassword);

    }
}
