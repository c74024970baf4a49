/*
 * Asks for a synchronization in response to a PushNotificationAction value.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;
public interface ISynchronizationService
{
    Task InformToSynchronizeAsync(PushNotificationAction notificationAction);
}
