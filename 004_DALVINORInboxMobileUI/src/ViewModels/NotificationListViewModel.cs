/*
 * Backs a paged, filtered notification list, with the data sync client as the local store and the
 * path to the server. Flag filters, category IDs and a date filter are restored from preferences
 * at construction. The filtering service turns them into one expression, which drives both the
 * filtered total and the range fetches that fill NotificationsList in pages of 15. Read and flag
 * changes are written to the store and pushed to the server, and the unread counter is refreshed;
 * items are taken off the list when the active filter no longer matches them. Online
 * multi-selection changes and deletes go through the bulk operations service, and
 * WeakReferenceMessenger messages tell other views about dialog and filter changes.
 */
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Crashes;
using System.Linq.Expressions;
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications.NotificationFiltering;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using Labels = DALVINOR.Inbox.Mobile.UI.Constants.Labels;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using Microsoft.Datasync.Client;
using Newtonsoft.Json;
using DateFilter = DALVINOR.Inbox.Mobile.Core.Enums.DateFilter;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class NotificationListViewModel: ViewModelBase, IDisposable
{
    /// <summary>
    /// Size of the first page loaded by RefreshNotificationsListViewAsync(false) and of each page
    /// appended by AddNextPageElementsToNotificationListAsync.
    /// </summary>
    private const int NOTIFICATION_PAGE_SIZE = 15;
    
    /// <summary>
    /// Bound list shown to the user. GetNotificationListByRangeAsync clears it on a start of 0 and
    /// appends otherwise, and the read and flag handlers remove items from it directly.
    /// </summary>
    [ObservableProperty]
    private ConcurrentObservableCollection<DataSyncNotificationDto> _notificationsList = [];

    /// <summary>
    /// Filtered total, written each time GetNotificationListByRangeAsync fetches.
    /// </summary>
    [ObservableProperty]
    public long _totalNotificationsByFilter;
    
    [ObservableProperty]
    private string _userAbbreviation;
    
    /// <summary>
    /// Active flag filters, stored as JSON under "selectedFilters". The presence of Unread or
    /// Flagged decides whether changed items leave the list, and with select-all the three flags
    /// are copied into the bulk parameters.
    /// </summary>
    [ObservableProperty]
    private List<NotificationsFilterType> _importantUnreadFlaggedFilters = [];

    /// <summary>
    /// Restored from the integer stored under "selectedDateSubFilter" and set back to AnyTime by
    /// ResetCategoryFilters.
    /// </summary>
    [ObservableProperty] 
    private DateFilter _selectedDateFilter;
    
    /// <summary>
    /// True when NotificationsList holds exactly the filtered total.
    /// </summary>
    [ObservableProperty]
    private bool _isLastPage;

    /// <summary>
    /// Adjusted by one in OnReadUnreadNotificationAsync, then replaced by the count that
    /// UpdateUnreadNotificationsCounterAsync fetches from MainLayoutViewModel.
    /// </summary>
    [ObservableProperty] 
    private long _countOfUnreadNotifications = 0;
    /// <summary>
    /// Lets Dispose(bool) run its cleanup only once.
    /// </summary>
    private bool _disposed = false;
    /// <summary>
    /// Set by SetSelectAll and cleared by ClearSelectionCount.
    /// </summary>
    private bool _isSelectAllClicked;
    
    [ObservableProperty] 
    private string _importantNotificationsDialogueTitle = "New important notifications";
    
    [ObservableProperty] 
    private string _importantNotificationsDialogueBody;

    /// <summary>
    /// Raised by OpenUnseenImportantNotificationsDialogAsync when unseen important notifications
    /// exist, and lowered by CloseImportantNotificationsDialogueAsync.
    /// </summary>
    [ObservableProperty] 
    private bool _isImportantNotificationsDialogueShown;

    [ObservableProperty] 
    private bool _isResetNotificationsDialogueShown;
    
    [ObservableProperty] 
    private bool _wasResetActivated = false;

    [ObservableProperty] 
    private string _actionButtonText = "Review";

    /// <summary>
    /// Serializes GetNotificationNeighborsByIdAsync, so two overlapping calls cannot both append
    /// the next page.
    /// </summary>
    private readonly SemaphoreLocker _semaphoreLocker = new();
    private readonly IPreferencesService _preferencesService;
    private readonly INotificationsFilteringService _notificationsFilteringService;
    private readonly IInternetStateProvider _internetState;
    private readonly INotificationsSelectionService _notificationsSelectionService;
    private readonly IDataSyncClient _dataSyncClient;
    private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    /// <summary>
    /// Supplies the unread count and the ClearFiltersAfterLogout event, which Initialize subscribes
    /// to and Dispose unsubscribes from.
    /// </summary>
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly INotificationsService _notificationsService;
    private readonly INotificationsBulkOperationsService _notificationsBulkOperationsService;

    /// <summary>
    /// Id saved when a push notification was tapped. An empty string means there is none.
    /// </summary>
    public string TappedPushNotificationId { get; set; }
    /// <summary>
    /// Raised after the offline notifications have been purged.
    /// </summary>
    public event Func<Task> OnNotificationsReset;
    /// <summary>
    /// Raised before the purge starts, while the offline data still exists.
    /// </summary>
    public event Action BeforeClearOfflineNotifications;
    /// <summary>
    /// Category filter IDs, restored from JSON under "selectedCategorySubFilter". They go to the
    /// filtering service, and into bulk parameters when all items are selected.
    /// </summary>
    public List<string> SelectedCategoriesId { get; set; } = [];

    public NotificationListViewModel(IPreferencesService preferencesService,
        INotificationsFilteringService notificationsFilteringService, 
        IInternetStateProvider internetState, 
        INotificationsSelectionService notificationsSelectionService,
        IDataSyncClient dataSyncClient,
        IApplicationLifeCycleState applicationLifeCycleState,
        ILogger logger,
        IWebsiteExternalLinksPagesFactory pagesFactory,
        IMainPageNavigationWrapper mainPageNavigation, 
        MainLayoutViewModel mainLayoutViewModel,
        INotificationsService notificationsService,
        INotificationsBulkOperationsService notificationsBulkOperationsService,
        IUserConfigurationService userConfigurationService): base(mainPageNavigation, dataSyncClient,
        preferencesService, applicationLifeCycleState, logger, userConfigurationService)
    {
        _preferencesService = preferencesService;
        _notificationsFilteringService = notificationsFilteringService;
        _internetState = internetState;
        _notificationsSelectionService = notificationsSelectionService;
        _dataSyncClient = dataSyncClient;
        _pagesFactory = pagesFactory;
        _mainPageNavigation = mainPageNavigation;
        _mainLayoutViewModel = mainLayoutViewModel;
        _notificationsService = notificationsService;
        _notificationsBulkOperationsService = notificationsBulkOperationsService;
        
        // Runs in the constructor so that filters and user data are set before the first load.
        // Each further call adds the logout handler again.
        Initialize();
    }

    public void Initialize()
    {
        // Uses the literal default when no abbreviation has been stored.
        UserAbbreviation = _preferencesService.GetFromDefault("userAbbreviation", "FJ");
        SetUserConfigurationFromPreferences();
        // Restores the persisted flag, category and date filters into the observable properties.
        GetSavedFilters();
        _mainLayoutViewModel.ClearFiltersAfterLogout += _mainLayoutViewModel_ClearFiltersAfterLogout;
    }

    public void InitializeTappedNotificationId()
    {
        TappedPushNotificationId = _preferencesService.GetFromDefault
            ("pushNotificationId", "");
    }

    public async Task OpenUnseenImportantNotificationsDialogAsync()
    {
        IsImportantNotificationsDialogueShown = false;
        // This key must match the one SaveLastSawNotificationsTime writes, or the unseen count
        // never moves forward.
        var lastSeenNotificationTime = _preferencesService.GetFromDefault("lastSeenImpotantNotificationTime", 
            PreferencesKeysAndDefaultValues.DEFAULT_LAST_SEEN_IMPORTANT_NOTIFICATION_TIME);
        var countOfUnseenImportantNotifications = await _dataSyncClient
            .GetUnSeenImportantNotificationsCountAsync(lastSeenNotificationTime);
        
        // With zero unseen notifications the dialog stays hidden, because it was lowered above,
        // and no message is sent.
        if (countOfUnseenImportantNotifications == 0)
        {
            return;
        }
        
        ImportantNotificationsDialogueBody = Labels.Notifications
            .FormatImportantNotificationsExistMessage(countOfUnseenImportantNotifications);
        IsImportantNotificationsDialogueShown = true;
        
        // Tells listeners that the page state changed so that the dialog can appear.
        WeakReferenceMessenger.Default.Send(new NotificationPageStateHasChangedMessage());
    }

    public async Task OpenLastSurveyAsync()
    {
        var lastTimeApplicationWasOpened = _preferencesService.GetFromDefault("lastTimeApplicationWasOpened", 
            PreferencesKeysAndDefaultValues.DEFAULT_LAST_TIME_APPLICATION_WAS_OPENED);
        
        // Pulls first so that the survey lookup sees the newest server data.
        await _dataSyncClient.PullNotificationsAsync();
        var lastSurveyNotification = await _dataSyncClient.GetLastUnreadSurveyNotification(lastTimeApplicationWasOpened);
        
        // The open time is stored only when a survey was found, so the next call reuses the same
        // cutoff otherwise.
        if (lastSurveyNotification != null)
        {
            NavigateToSurvey(lastSurveyNotification);
            SetLastTimeAppWasOpened();
        }
    }

    public void NavigateToSurvey(DataSyncNotificationDto notification)
    {
        ExternalLinksPage page;
        // Navigation happens only when the body yields a survey link and the device is online;
        // otherwise the method does nothing.
        if(NotificationMessageBodyUtilities.TryGetSurveyLink(notification.Body, out var link) && _internetState.IsOnline)
        {
            page = _pagesFactory.ConstructPage<ExternalLinksPage>(link);
            // The page opens on the main thread, because callers such as
            // RefreshNotificationsListViewAsync run work on the thread pool.
            MainThread.BeginInvokeOnMainThread(()=>_mainPageNavigation.OpenPageAsync(page));
        }
    }

    private void SetLastTimeAppWasOpened()
    {
        _preferencesService.SetToDefault("lastTimeApplicationWasOpened", DateTime.Now);
    }

    public void ResetTappedPushNotificationId()
    {
        // Both the property and the stored preference are cleared, so a restart does not reopen
        // the same tapped notification.
        if (!string.IsNullOrEmpty(TappedPushNotificationId))
        {
            TappedPushNotificationId = "";
            _preferencesService.SetToDefault
                ("pushNotificationId", "");
        }
    }

    public async Task<DataSyncNotificationDto> GetNotificationByIdAsync(string notificationId)
    {
        // Pulls first, so a notification that has not yet been synced locally can still be found
        // by id.
        await _dataSyncClient.PullNotificationsAsync();
        var instance = await _dataSyncClient.GetNotificationByIdAsync(notificationId);
        return instance;
    }
    
    public async Task<DataSyncNotificationDto> GetNotificationFromListByIdAsync(string notificationId)
    {
        // Looks in the loaded list first and falls back to a pull plus store lookup only on a
        // miss.
        var notification = NotificationsList
            .FirstOrDefault(n => n.Id == notificationId);

        if (notification is null)
        {
            return await GetNotificationByIdAsync(notificationId);
        }
        return notification;
    }

    public async Task PushNotificationsAsync()
    {
        await _dataSyncClient.PushNotificationsAsync();
    }
    
    public async Task PullNotificationsAsync()
    {
        await _dataSyncClient.PullNotificationsAsync();
    }

    public async Task PullCategoriesAsync()
    {
        await _dataSyncClient.PullAllNotificationCategoriesAsync();
    }
    
    public async Task PullSubCategoriesAsync()
    {
        await _dataSyncClient.PullAllNotificationSubCategoriesAsync();
    }

    public async Task<DataSyncNotificationCategoryDto> GetCategoryDataAsync(string categoryId)
    {
        return await _dataSyncClient.GetCategoryByIdAsync(categoryId);
    }

    public async Task OnNotificationFlaggedUnFlaggedAsync(DataSyncNotificationDto notification)
    {
        // Reads the stored copy. The argument carries the new IsFlagged value set by the UI.
        var _notification = await _dataSyncClient.GetNotificationByIdAsync(notification.Id);

        // Under the Flagged filter an unflagged item no longer matches and leaves the list, even
        // if no stored copy is found.
        if (ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Flagged) && !notification.IsFlagged)
        {
            NotificationsList.RemoveIf(n => n.Id == notification.Id);
        }
        // The store update and push happen only when the notification exists locally.
        if (_notification is not null)
        {
            _notification.IsFlagged = notification.IsFlagged;
            await _dataSyncClient.UpdateNotificationsAsync([_notification]);
            await PushNotificationsAsync();
        }
    }

    public async Task OnReadUnreadNotificationAsync(DataSyncNotificationDto notification)
    {
        var instance = await _dataSyncClient.GetNotificationByIdAsync(notification.Id);
        
        if (instance is not null)
        {
            instance.IsRead = notification.IsRead;

            // Under the Unread filter a notification marked read no longer matches, so it is
            // removed from the list.
            if (ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Unread) && notification.IsRead)
            {
                NotificationsList.Remove(notification);
            }

            // Gives immediate feedback: 5 unread and one marked read shows 4.
            // UpdateUnreadNotificationsCounterAsync below then replaces the value with the real
            // count.
            CountOfUnreadNotifications = notification.IsRead ? CountOfUnreadNotifications - 1 : CountOfUnreadNotifications + 1;
            await _dataSyncClient.UpdateNotificationsAsync([instance]);
        }
        
        // The push and counter refresh run even when the notification was not found in the store.
        await PushNotificationsAsync();
        await UpdateUnreadNotificationsCounterAsync();
    }

    /// <summary>
    /// Toggles the read state of the selection. If any selected item is unread, only the unread
    /// ones are marked read; otherwise all are marked unread. For example, 3 selected with 1 unread
    /// sets that one read, and 3 selected all read sets all 3 unread.
    /// </summary>
    public async Task OnReadUnreadNotifications(bool isAllSelected = false)
    {
        // Pulls before resolving the selection, so the filtered set it is matched against is
        // current.
        await PullNotificationsAsync();
        var selectedNotifications = await GetSelectedNotificationsAsync();

        var unreadNotificationsExists = selectedNotifications.Any(n => !n.IsRead);
        // When no unread item exists, the selection itself is the set to change.
        var notifications = unreadNotificationsExists ? selectedNotifications.ToList().FindAll(n => !n.IsRead).ToList() : selectedNotifications;
        notifications.ForEach(n => n.IsRead = unreadNotificationsExists);
        List<string> uiNotificationsIdsToUpdate = [.. notifications.Select(s => s.Id)];
        // The matching items on screen get the same IsRead value, so the view updates before the
        // store call.
        var uiNotifications = NotificationsList.Where(x => uiNotificationsIdsToUpdate.Contains(x.Id)).ToList();
        uiNotifications.ForEach(n => n.IsRead = unreadNotificationsExists);

        // Only an online selection of more than one item takes the bulk path; a single item, or
        // any offline selection, is updated locally and pushed.
        if (_internetState.IsOnline && selectedNotifications.Count() > 1)
        {
            var bulkParams = GetBulkParams(isAllSelected, [.. selectedNotifications.Select(s => s.Id)], false, unreadNotificationsExists);
            // Under the Unread filter the affected items are taken off the list before the bulk
            // call runs.
            if (ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Unread))
            {
                foreach (var notification in uiNotifications)
                {
                    NotificationsList.Remove(notification);
                }
            }

            // The bulk update, the clearing of the selection and the pull run on the thread pool;
            // the caller still waits for them to finish.
            await Task.Run(async () =>
            {
                await PerformBulkOperationsAsync(bulkParams);
            });
        }
        else
        {
            // On this path only the first affected item is checked for removal from the list.
            var notification = uiNotifications.FirstOrDefault();
            if (notification is not null && ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Unread) && notification.IsRead)
            {
                NotificationsList.Remove(notification);
            }
            // Stores every changed notification in one call, clears the selection, then pushes to
            // the server.
            await _dataSyncClient.UpdateNotificationsAsync(notifications);
            _notificationsSelectionService.UnSelectAll();
            await PushNotificationsAsync();
        }
        await UpdateUnreadNotificationsCounterAsync();
    }

    /// <summary>
    /// Delete wins over read state; otherwise MarkAsRead when unread items existed, else
    /// MarkAsUnread. With select-all the current filter criteria are sent instead of IDs, so the
    /// server can act on every match, including items never loaded; otherwise only the given IDs
    /// are sent.
    /// </summary>
    private NotificationsBulkOperationParams GetBulkParams(bool isAllSelected, List<string> selectedNotificationsIds, bool isDeleteOperation, bool unreadNotificationsExist = false)
    {
        var bulkParams = new NotificationsBulkOperationParams()
        {
            BulkAction = isDeleteOperation ? BulkAction.Delete : unreadNotificationsExist ? BulkAction.MarkAsRead : BulkAction.MarkAsUnread
        };

        if (isAllSelected)
        {
            bulkParams.Important = ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Important);
            bulkParams.Flagged = ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Flagged);
            bulkParams.Unread = ImportantUnreadFlaggedFilters.Contains(NotificationsFilterType.Unread);
            bulkParams.DateFilter = SelectedDateFilter;
            bulkParams.Categories = SelectedCategoriesId;
        }
        else
        {
            bulkParams.Ids = selectedNotificationsIds;
        }

        return bulkParams;
    }

    public async Task BulkDeleteAsync(bool isAllSelected, List<string> selectedNotificationsIds)
    {
        var bulkParams = GetBulkParams(isAllSelected, selectedNotificationsIds, true, false);

        // After the bulk delete, the list reloads from index 0 with one page of
        // NOTIFICATION_PAGE_SIZE items.
        await Task.Run(async () =>
        {
            await PerformBulkOperationsAsync(bulkParams);
        });
        await RefreshNotificationsListViewAsync(false);
    }

    /// <summary>
    /// Clears the selection and pulls after the server-side update, so the local store reflects the
    /// bulk change.
    /// </summary>
    private async Task PerformBulkOperationsAsync(NotificationsBulkOperationParams bulkParams) 
    {
        await _notificationsBulkOperationsService.BulkUpdateAsync(bulkParams);
        _notificationsSelectionService.UnSelectAll();
        await PullNotificationsAsync();
    }

    public async Task<List<DataSyncNotificationDto>> GetSelectedNotificationsAsync()
    {
        // Selection IDs come from the selection service; matching them loads the entire filtered
        // set, so the cost grows with the filtered total.
        var selectedNotificationIds = _notificationsSelectionService.GetNotificationsBasedOnSelectionStatus();

        return (await GetAllFilteredNotificationsAsync()).ToList().FindAll(n =>
            selectedNotificationIds.Contains(n.Id)).ToList();
    }

    private void GetSavedFilters()
    {
        var json = _preferencesService
            .GetFromDefault("selectedFilters", "");
        // A missing or empty preference keeps the current filter list.
        if (!string.IsNullOrEmpty(json))
        {
            // Replaces the list instance instead of filling the old one.
            ImportantUnreadFlaggedFilters = JsonConvert.DeserializeObject<List<NotificationsFilterType>>(json);
        }
        var categoriesFilterArray = _preferencesService.GetFromDefault<string>
            ("selectedCategorySubFilter", "");
        if(!string.IsNullOrEmpty(categoriesFilterArray))
        {
            SelectedCategoriesId = JsonConvert.DeserializeObject<List<string>>(categoriesFilterArray);
        }
        // A stored value of 0, the default, is cast to the date filter enum as is.
        var dateFilter = _preferencesService
            .GetFromDefault("selectedDateSubFilter", 0);
        SelectedDateFilter = (DateFilter)dateFilter;
    }
    
    public async Task CloseImportantNotificationsDialogueAsync()
    {
        IsImportantNotificationsDialogueShown = false;
        // Recording the newest receive time stops the same notifications from counting as unseen
        // the next time the dialog is checked.
        await SaveLastSawNotificationsTime();

        WeakReferenceMessenger.Default.Send(new NotificationPageStateHasChangedMessage());
    }
    
    public void ResetFilters()
    {
        // Clears the flag list in place and removes its key; unlike
        // ApplyUnreadAndImportantNotificationsFilter, no message is sent.
        ImportantUnreadFlaggedFilters.Clear();
        ResetCategoryFilters();
        _preferencesService.RemoveByKey
            ("selectedFilters");
    }

    public void ApplyUnreadAndImportantNotificationsFilter()
    {
        // Replaces the flags with exactly Unread and Important, persists them, clears category and
        // date filters, then notifies listeners.
        ImportantUnreadFlaggedFilters = [NotificationsFilterType.Unread, NotificationsFilterType.Important];
        var json = JsonConvert.SerializeObject(ImportantUnreadFlaggedFilters);
        _preferencesService.SetToDefault
            ("selectedFilters", json);
        ResetCategoryFilters();

        WeakReferenceMessenger.Default.Send(new ExternalFilterChangesMessage());
    }

    public async Task UpdateUnreadNotificationsCounterAsync()
    {
        // Errors are logged and swallowed, so the counter keeps its previous value and no message
        // is sent.
        try
        {
            CountOfUnreadNotifications = await _mainLayoutViewModel.GetUnreadNotificationsCountAsync();
            WeakReferenceMessenger.Default.Send(new CountOfUnreadNotificationsChangedMessage()
            {
                CountOfUnreadNotifications = CountOfUnreadNotifications
            });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error updating unread notifications counter");
        }
    }

    public async Task SaveLastSawNotificationsTime()
    {
        // Requests the range 0 to 1 with no filter expression and takes the latest WhenReceived
        // among the results. An empty result leaves the stored time unchanged.
        var notifications = (await _dataSyncClient.GetAllNotificationsForCurrentUserByRangeAsync(0, 1, null))
            .ToList();
        var newestImportantNotification = notifications.Count > 0 ? notifications
            .MaxBy(x => x.WhenReceived) : null;

        if (newestImportantNotification is null)
        {
            return;
        }
        
        _preferencesService.SetToDefault("lastSeenImpotantNotificationTime", 
            newestImportantNotification.WhenReceived);
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public async Task<List<string>> GetNotificationNeighborsByIdAsync(string notificationId)
    {
        // Returns [previous id, next id], with null at either end of the list. An id that is not
        // found gives [null, first id], or an empty list when nothing is loaded.
        return await _semaphoreLocker.LockAsync(async () =>
        {
            var neighbors = new List<string>();
            var notifications = NotificationsList.ToList();
            var total = await GetTotalNotificationsFilteringAsync();

            var index = notifications.FindIndex(n => n.Id == notificationId);
            // At the last loaded item with more matches remaining, one more page is appended first
            // so that a next neighbour exists. For example, with 15 loaded, a total of 40 and the
            // id at index 14, the list grows to 30 and index 15 becomes the next item.
            if (index == notifications.Count - 1 && notifications.Count < total)
            {
                await AddNextPageElementsToNotificationListAsync();
                notifications = NotificationsList.ToList();
            }
            
            if (index != -1)
            {
                neighbors.Add(index == 0 ? null : notifications[index-1].Id);
                neighbors.Add(index == notifications.Count - 1 ? null : notifications[index+1].Id);
            }

            // If the notification is not found, we add the first notification in the list
            if (index == -1 && notifications.Count > 0)
            {
                neighbors.Add(null);
                neighbors.Add(notifications[0].Id);
            }

            return neighbors;
        });
    }
    
    protected virtual void Dispose(bool disposing) 
    { 
        if (!_disposed) 
        { 
            // Messenger registrations are removed only on an explicit dispose, while the logout
            // handler is removed in both cases.
            if (disposing) 
            { 
                WeakReferenceMessenger.Default.Unregister<PushNotificationClickedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<DisplayDialogAboutNewImportantNotificationsMessage>(this);
            }
            _mainLayoutViewModel.ClearFiltersAfterLogout -= _mainLayoutViewModel_ClearFiltersAfterLogout;
            _disposed = true; 
        } 
    }

    private void _mainLayoutViewModel_ClearFiltersAfterLogout()
    {
        ResetFilters();
    }
    
    /// <summary>
    /// Clears the loaded data and page state but leaves filters and preferences untouched.
    /// </summary>
    public void Reset()
    {
        NotificationsList.Clear();
        CountOfUnreadNotifications = 0;
        IsLastPage = false;
    }
    
    public async Task RefreshNotificationsListViewAsync(bool shouldIncreaseDisplayItems = false)
    {
        // Runs on the thread pool; nothing is loaded until the data sync client reports that it is
        // ready.
        await Task.Run(async () =>
        {
            UpdateUnreadNotificationsCounterAsync();
            var displayedNotificationsCount = NotificationsList.Count;
            
            if (_dataSyncClient.IsReadyForOperations())
            {
                var total = await GetTotalNotificationsFilteringAsync();
                // True reloads as many items as are shown now, so 45 displayed reloads 0 to 45;
                // false reloads one page of 15.
                var size = shouldIncreaseDisplayItems ? displayedNotificationsCount : NOTIFICATION_PAGE_SIZE;
                await GetNotificationListByRangeAsync(0, size, total);
            }
        });
    }

    public async Task<IEnumerable<DataSyncNotificationDto>> GetNotificationForBulkDelete()
    {
        return await GetSelectedNotificationsAsync();
    }
    
    public async Task<IEnumerable<DataSyncNotificationDto>> GetAllNotificationsAsync()
    {
        var total = await GetTotalNotificationsFilteringAsync();
        // Uses the filtered total as the range end, so every matching notification is loaded.
        return (await GetNotificationsByRangeWithFilteringAsync(0, Convert.ToInt32(total))).ToList();
    }

    public void SetSelectAll()
    {
        _isSelectAllClicked = true;
    }
    
    public void ClearSelectionCount()
    {
        _isSelectAllClicked = false;
    }

    public async Task<ConcurrentObservableCollection<DataSyncNotificationDto>> GetNotificationsByRangeWithFilteringAsync(int start, int end)
    {
        Expression<Func<DataSyncNotificationDto, bool>> filters = null;
        // Builds one expression from the flag, category and date filters; the same call in
        // GetTotalNotificationsFilteringAsync keeps counts and ranges consistent.
        filters = _notificationsFilteringService.GetNotificationFilters(ImportantUnreadFlaggedFilters,
            SelectedCategoriesId, SelectedDateFilter);
        
        return await _dataSyncClient.GetAllNotificationsForCurrentUserByRangeAsync(start, end, filters);
    }
    
    public async Task<long> GetTotalNotificationsFilteringAsync()
    {
        Expression<Func<DataSyncNotificationDto, bool>> filters = null;
        filters = _notificationsFilteringService.GetNotificationFilters(ImportantUnreadFlaggedFilters,
            SelectedCategoriesId, SelectedDateFilter);
        return await _dataSyncClient.GetTotalNotificationsCountByFilteringAsync(filters);
    }

    public async Task<ConcurrentObservableCollection<DataSyncNotificationDto>> GetAllFilteredNotificationsAsync()
    {
        var total = await GetTotalNotificationsFilteringAsync();
        return await GetNotificationsByRangeWithFilteringAsync(0,Convert.ToInt32(total));
    }
    
    public async Task AddNextPageElementsToNotificationListAsync()
    {
        // Appends from the current list length, asking for up to one page.
        var startIndex = NotificationsList.Count;
        var endIndex = NOTIFICATION_PAGE_SIZE;
        var total = await GetTotalNotificationsFilteringAsync();
        await GetNotificationListByRangeAsync(startIndex, endIndex, total);
    }

    public async Task GetNotificationListByRangeAsync(int start, int end, long total)
    {
        // A nonzero start is replaced by the current list length when computing the end.
        var startIndex = start == 0 ? start : NotificationsList.Count;
        // The end is capped by what remains. For example, 30 loaded, a total of 40 and end 15 give
        // 10.
        var endIndex = Convert.ToInt32(Math.Min(end, total - startIndex));

        // When appending and every matching item is loaded, no fetch is made and IsLastPage is set.
        // Only exact equality with total counts.
        if (start != 0 && NotificationsList.Count == total)
        {
            IsLastPage = true;
            return;
        }

        var notifications = (await GetNotificationsByRangeWithFilteringAsync(start, endIndex))?.ToList();
        TotalNotificationsByFilter = total;
        if (start == 0)
        {
            NotificationsList.Clear();
        }

        if (notifications is not null)
        {
            NotificationsList.AddRange(notifications);
        }

        // Only exact equality with the total sets IsLastPage; any other count clears it.
        if (NotificationsList.Count == total)
        {
            IsLastPage = true;
        }
        else
        {
            IsLastPage = false;
        }
    }
    
    public bool IsNotificationDetailsUrl(string url)
    {
        // Matches "notification-list/" followed by one or more ASCII letters or digits and nothing
        // else. For example, "notification-list/abc123" matches, while "notification-list/abc-1"
        // does not.
        Regex regex = new Regex("^notification-list\\/[a-zA-Z0-9]+$");
        return regex.IsMatch(url);
    }

    public async Task ClearOfflineNotificationsAsync()
    {
        // The order is: warn subscribers, hide the reset dialog, purge the store, then announce
        // the reset.
        BeforeClearOfflineNotifications?.Invoke();
        
        IsResetNotificationsDialogueShown = false;
        await _dataSyncClient.PurgeNotificationsAsync();
        OnNotificationsReset?.Invoke();
    }
    
    private void ResetCategoryFilters()
    {
        // Clears the category list in place, sets the date filter to AnyTime and removes both
        // keys, so the next GetSavedFilters call finds the defaults.
        SelectedCategoriesId.Clear();
        SelectedDateFilter = DateFilter.AnyTime;
        _preferencesService.RemoveByKey
            ("selectedCategorySubFilter");
        _preferencesService.RemoveByKey
            ("selectedDateSubFilter");
    }
}
