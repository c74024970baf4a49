/*
 * Carries one flag, set only through the constructor, for whether notifications are allowed.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class IsNotificationsAllowedMessage : IWeakReferenceMessage
    {
        public bool IsAllowed { get; }

        public IsNotificationsAllowedMessage(bool isAllowed)
        {
            IsAllowed = isAllowed;
        }
    }
}
