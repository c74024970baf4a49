using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Exposes method that retrieves an unread notifications.
    /// </summary>
    public interface INotificationsService
    {
        /// <summary>
        /// Gets the count of unread notifications.
        /// </summary>
        /// <returns>The count of unread notifications.</returns>
        Task<int> GetUnreadNotificationsCountAsync();
    }
}
