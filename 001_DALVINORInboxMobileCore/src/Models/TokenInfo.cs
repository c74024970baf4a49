/*
 * The result of a token request for one resource: the token, its type and UTC expiry, or error
 * text and an exception when IsError is set.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class TokenInfo
    {
        public string Resource { get; set; }
        public string Token { get; set; }
        public string TokenType { get; set; }
        public DateTime ExpiresAtUtc { get; set; }
        public bool IsError { get; set; }
        public string Error { get; set; }
        public Exception Exception { get; set; }
    }
}
