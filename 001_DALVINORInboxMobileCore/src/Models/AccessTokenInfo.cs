/*
 * Holds an access token with the id of its owner, its UTC expiry and its lifetime.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class AccessTokenInfo
    {
        public string AccessToken { get; set; }
        public string UserId { get; set; }
        public DateTimeOffset ExpiresAtUtc { get; set; }
        public TimeSpan AccessTokenDurationTime { get; set; }
        /// <summary>
        /// True once less than half the lifetime remains. For example, with a 60-minute duration it
        /// turns true when expiry is under 30 minutes away.
        /// </summary>
        public bool HasExpiredToken => ExpiresAtUtc < DateTimeOffset.UtcNow.AddMinutes(AccessTokenDurationTime.TotalMinutes / 2.0);
    }
}
