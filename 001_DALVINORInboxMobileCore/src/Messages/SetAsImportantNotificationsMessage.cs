/*
 * Carries one importance flag, fixed at construction because its property has no setter.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class SetAsImportantNotificationsMessage : IWeakReferenceMessage
    {
        public bool IsImportant { get; }

        public SetAsImportantNotificationsMessage(bool isImportant)
        {
            IsImportant = isImportant;
        }

    }
}
