/*
 * Builds one expression-tree predicate over DataSyncNotificationDto from flag filters, category
 * ids and a date filter. IDataSyncClient's filtered range and count queries take this same type.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using System.Linq.Expressions;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Notifications.NotificationFiltering;

public interface INotificationsFilteringService
{
    Expression<Func<DataSyncNotificationDto, bool>> GetNotificationFilters(List<NotificationsFilterType> importantUnreadFlaggedFilters,
                                                                           List<string> categoriesId, DateFilter dateFilter);
}
