/*
 * Client over a Microsoft Datasync offline store. The store holds user configuration, notification
 * categories and subcategories, subscriptions, notifications, application groups and order, and
 * feature and acknowledged popups. InitializeOfflineClient sets it up from a database path and
 * HTTP message handlers, and IsReadyForOperations reports whether it can be used. Each table has
 * some of the Pull, Push, Get, Create, Update and Delete members. Purge, cancel and dispose
 * members cover the whole client.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using Microsoft.Datasync.Client;
using System.Linq.Expressions;
using System.Net.Http;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;

public interface IDataSyncClient
{
    /// <summary>
    /// Takes the path of the local database file and the HTTP message handlers the client is to
    /// use.
    /// </summary>
    Task InitializeOfflineClient(string offlineDbPath, HttpMessageHandler[] httpMessageHandlers);

    void ResetOfflineClientStatus();

    Task<DataSyncUserConfigurationDto?> GetCurrentUserConfigurationAsync();

    Task PushUserConfigurationAsync();

    Task PullUserConfigurationAsync();

    Task CreateConfigurationForCurrentUserAsync(DataSyncUserConfigurationDto configuration);

    Task UpdateConfigurationForCurrentUserAsync(DataSyncUserConfigurationDto configuration);

    Task<List<DataSyncNotificationCategoryDto>?> GetAllNotificationCategoriesAsync();

    Task<List<DataSyncNotificationSubCategoryDto>?> GetAllNotificationSubCategoriesAsync();

    /// <summary>
    /// Has the same return type as GetAllNotificationCategoriesAsync, and both may return null, so
    /// check before iterating.
    /// </summary>
    Task<List<DataSyncNotificationCategoryDto>?> GetAllNotificationGategoriesFromRemoteAsync();

    Task PushAllNotificationCategoriesAsync();

    Task PullAllNotificationCategoriesAsync();

    Task PullAllNotificationSubCategoriesAsync();

    Task<List<DataSyncUserSubscriptionDto>?> GetUserSubscriptionsAsync();

    Task<List<DataSyncUserSubscriptionDto>?> GetUserActiveSubscriptionsAsync();

    /// <summary>
    /// Two overloads are declared: this one takes a category id, and the other at
    /// GetSubcategoriesAsync() takes no argument.
    /// </summary>
    Task<List<DataSyncNotificationSubCategoryDto>?> GetSubcategoriesAsync(string categoryId);

    Task<string?> GetSubCategoryNameAsync(string subcategoryId);

    Task<List<DataSyncNotificationSubCategoryDto>?> GetSubcategoriesAsync();

    Task UpdateSubscriptionForCurrentUserAsync(DataSyncUserSubscriptionDto subscription);

    Task PushSubscriptionsForCurrentUserAsync();

    Task PullSubscriptionsForCurrentUserAsync();

    Task PullNotificationsInfrascructureAsync();

    /// <summary>
    /// startIndex and endIndex pick a window of the filtered results. filterQuery can come from
    /// INotificationsFilteringService.GetNotificationFilters, which returns this same expression
    /// type.
    /// </summary>
    Task<ConcurrentObservableCollection<DataSyncNotificationDto>?> GetAllNotificationsForCurrentUserByRangeAsync(int startIndex, int endIndex, Expression<Func<DataSyncNotificationDto, bool>> filterQuery);

    Task<DataSyncNotificationDto?> GetNotificationByIdAsync(string notificationId);

    Task<long> GetUnSeenImportantNotificationsCountAsync(DateTime lastSeenNotificationTime);

    Task<DataSyncNotificationDto?> GetLastUnreadSurveyNotification(DateTime lastTimeApplicationWasOpened);

    Task<long> GetUnreadNotificationsCountAsync();

    /// <summary>
    /// Passing the same filterQuery as the range query keeps the total consistent with the pages
    /// read.
    /// </summary>
    Task<long> GetTotalNotificationsCountByFilteringAsync(Expression<Func<DataSyncNotificationDto, bool>> filterQuery);

    /// <summary>
    /// Its signature differs from GetUnreadNotificationsCountAsync only in return type, int rather
    /// than long.
    /// </summary>
    Task<int> GetUnreadNotificationsCountAsIntAsync();

    Task PushNotificationsAsync();

    Task PullNotificationsAsync();

    Task PurgeNotificationsAsync();

    /// <summary>
    /// Nine Cancel members match Pull members by name, PullNotificationsInfrascructureAsync has no
    /// matching Cancel, and CancelAllDataPulling is declared for all of them at once.
    /// </summary>
    void CancelPullNotifications();
    void CancelPullUserConfiguration();
    void CancelPullAllNotificationCategories();
    void CancelPullAllNotificationSubcategories();
    void CancelPullSubscriptionsForCurrentUser();
    void CancelPullFeaturePopups();
    void CancelPullAcknowledgedPopups();
    void CancelPullUserApplicationsOrder();
    void CancelPullApplicationGroups();
    void CancelAllDataPulling();

    Task PullApplicationGroupsAsync();

    Task<List<DataSyncApplicationGroupDto>?> GetApplicationGroupsAsync();

    Task PushUserApplicationsOrderAsync();

    Task PullUserApplicationsOrderAsync();

    Task<List<DataSyncUserApplicationsOrderDto>?> GetUserApplicationsOrderAsync();

    Task UpdateUserApplicationsOrderAsync(DataSyncUserApplicationsOrderDto userApplicationOrder);

    Task CreateUserApplicationsOrderAsync(DataSyncUserApplicationsOrderDto userApplicationsOrder);

    Task DeleteUserApplicationsOrderAsync(IEnumerable<DataSyncUserApplicationsOrderDto> userApplicationsOrder);

    Task UpdateNotificationsAsync(IEnumerable<DataSyncNotificationDto> notifications);

    Task<DataSyncNotificationCategoryDto?> GetCategoryByIdAsync(string categoryId);

    Task<List<string>?> GetSubcategoriesByCategoryNameAsync(string categoryName);

    Task DeleteNotificationsAsync(IEnumerable<DataSyncNotificationDto> notifications);

    Task PullFeaturePopupsAsync();

    Task PullAcknowledgedPopupsAsync();

    Task<ConcurrentObservableCollection<DataSyncFeaturePopupDto>?> GetFeaturePopupsAsync();

    Task<ConcurrentObservableCollection<DataSyncAcknowledgedPopupDto>?> GetAcknowledgedPopupsAsync();

    Task MarkPopupAsReadAsync(DataSyncAcknowledgedPopupDto acknowledgedPopupDto);

    Task PushAcknowledgedPopupsAsync();

    bool IsReadyForOperations();

    /// <summary>
    /// This is an ordinary method and the interface does not extend IAsyncDisposable, so await
    /// using will not call it; callers must invoke it directly.
    /// </summary>
    Task DisposeAsync();

    Task PurgeLocalDbAsync();

    /// <summary>
    /// The return type is long?, so callers must treat null apart from a zero count.
    /// </summary>
    long? GetPendingOperations();

    Task PushAllTablesForCurrentUserAsync();
}
