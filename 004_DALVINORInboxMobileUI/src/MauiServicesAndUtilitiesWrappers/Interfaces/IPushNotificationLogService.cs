/*
 * Asynchronously updates the receive log for a push notification identified by its ID.
 */
namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
public interface IPushNotificationLogService
{
    Task UpdateLogReceivePushNotificationAsync(string notificationId);
}
