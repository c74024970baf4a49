/*
 * Has no members, so sending it passes no data to receivers.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    public class DisplayDialogAboutNewImportantNotificationsMessage : IWeakReferenceMessage
    {
    }
}
