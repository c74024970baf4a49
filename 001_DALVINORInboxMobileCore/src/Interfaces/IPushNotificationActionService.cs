using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service is responsible for actions on parsed notifications that come from a push notification service.
    /// </summary>
    public interface IPushNotificationActionService
    {
        /// <summary>
        /// Triggers action depending on the push notification type.
        /// </summary>
        Task TriggerActionAsync(PushDetails data);

        /// <summary>
        /// Refresh notifications in the data source.
        /// </summary>
        Task RefreshNotificationsAsync();

        /// <summary>
        /// Triggers action depending on which environment the silent push notification message is coming from.
        /// </summary>
        void TriggerSilentPushAction(SilentPushDetails silentPushDetails);

        /// <summary>
        /// Gets the count of unread notifications.
        /// </summary>
        Task<int> GetUnreadNotificationsCountAsync();
    }
}
