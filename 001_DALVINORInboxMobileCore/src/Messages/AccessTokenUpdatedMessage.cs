/*
 * Carries a new access token and its expiry, held as a string, as an immutable message whose
 * values are fixed at construction.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class AccessTokenUpdatedMessage : IWeakReferenceMessage
    {
        public string AccessToken { get; }
        public string ExpiresAt { get; }

        public AccessTokenUpdatedMessage(string accessToken, string expiresAt)
        {
            AccessToken = accessToken;
            ExpiresAt = expiresAt;
        }
    }
}
