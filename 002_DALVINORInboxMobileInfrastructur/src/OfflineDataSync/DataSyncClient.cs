/*
 * Wraps a Datasync client over a local SQLite store. The app reads and edits notifications,
 * categories, subcategories, subscriptions, user configuration, popups and application ordering
 * offline, then pushes and pulls each table against the server. InitializeOfflineClient must run
 * first: it builds the store, the client and the offline table handles, and sets the ready flag
 * that nearly every public method checks before touching a table. Reads go to the local tables,
 * except two category and popup queries that ask the server when online. Pushes and pulls return
 * early when offline and hand push conflicts to ConflictResolution. Several of them share one
 * semaphore so they run one at a time, and each pull has its own cancellation source that is
 * replaced after every attempt.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq.Expressions;
using System.Security.Claims;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Synchronization;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using Microsoft.Datasync.Client;
using Microsoft.Datasync.Client.Authentication;
using Microsoft.Datasync.Client.Offline;
using Microsoft.Datasync.Client.Offline.Queue;
using Microsoft.Datasync.Client.SQLiteStore;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;

/// <summary>
/// Many public methods catch, log and swallow their own exceptions and return an empty or default
/// value, so callers usually learn of a failure from the result rather than from an exception.
/// </summary>
public class DataSyncClient : IDataSyncClient
{
    /// <summary>
    /// Carries state between progress events of a single push; only SynchronizationProgressHandler
    /// reads or writes it.
    /// </summary>
    private bool _keepWatching;

    /// <summary>
    /// Claim types looked up in the access token by GetUserDetailsFromToken to fill _userId and
    /// _accountName.
    /// </summary>
    private const string DALVINOR_EMPI_ID_CLAIM_TYPE = "apaempid";
    private const string WIN_ACCOUNT_NAME_CLAIM_TYPE = "winaccountname";
    /// <summary>
    /// Compared with NotificationCategoryId in GetLastUnreadSurveyNotification; kept as a string
    /// because category ids are strings.
    /// </summary>
    private const string SURVEY_CATEGORY_ID = "7";
    /// <summary>
    /// Passed as ParallelOperations in the client options, bounding how many table operations the
    /// client runs at once.
    /// </summary>
    private const int NUMBER_OF_PARALLEL_OPERATIONS = 8;

    /// <summary>
    /// Created by InitializeStore; every table type must be defined on it before the client's
    /// InitializeOfflineStoreAsync runs.
    /// </summary>
    private OfflineSQLiteStore _store;
    private DatasyncClient _dataSyncClient;

    /// <summary>
    /// Offline table handles, filled by InitializeTables after the store is initialized and set
    /// back to null by DisposeAsync. Methods guarded only by IsReadyForOperations use them without
    /// a null check.
    /// </summary>
    private IOfflineTable<DataSyncNotificationDto> _offlineNotifications;
    private IOfflineTable<DataSyncUserConfigurationDto> _offlineConfigurations;
    private IOfflineTable<DataSyncNotificationCategoryDto> _offlineNotificationCategories;
    private IOfflineTable<DataSyncUserSubscriptionDto> _offlineSubscriptions;
    private IOfflineTable<DataSyncNotificationSubCategoryDto> _offlineNotificationSubCategories;
    private IOfflineTable<DataSyncFeaturePopupDto> _offlineFeaturePopups;
    private IOfflineTable<DataSyncAcknowledgedPopupDto> _offlineAcknowledgedPopups;
    private IOfflineTable<DataSyncUserApplicationDto> _offlineUserApplications;
    private IOfflineTable<DataSyncUserApplicationsOrderDto> _offlineUserApplicationsOrder;
    private IOfflineTable<DataSyncApplicationGroupDto> _offlineApplicationGroups;
    /// <summary>
    /// Built on first use by the property below, so it only exists once a client does; DisposeAsync
    /// clears it so a later client gets its own handle.
    /// </summary>
    private IRemoteTable<DataSyncNotificationCategoryDto> _remoteNotificationCategories;
    private IRemoteTable<DataSyncNotificationCategoryDto> RemoteNotificationCategories =>
        _remoteNotificationCategories ??= _dataSyncClient.GetRemoteTable<DataSyncNotificationCategoryDto>();

    /// <summary>
    /// Refilled from token claims each time TokenRequestor runs and copied into the authentication
    /// token; both stay empty until a token carrying both claims has been read.
    /// </summary>
    private string _userId = string.Empty;
    private string _accountName = string.Empty;
    private readonly IAuthorizationService _authorizationService;
    private readonly IInternetStateProvider _internetState;
    private readonly IDeviceInstallationService _deviceInstallationService;
    private readonly ILogger _logger;
    private readonly IUserAccountService _userAccountService;
    /// <summary>
    /// Kept after InitializeOfflineClient so InitializeDataSyncOptions can put them in the HTTP
    /// pipeline and DisposeAsync can dispose them.
    /// </summary>
    private HttpMessageHandler[] _httpMessageHandlers;
    /// <summary>
    /// Single-slot lock shared by the notification push, pull and purge, the two popup pulls,
    /// PurgeLocalDbAsync and PushAllTablesForCurrentUserAsync, so at most one of them runs at a
    /// time.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);
    private readonly ISynchronizationService _synchronizationService;
    private readonly IUserProfileService _userProfileService;
    private readonly IPreferencesService _preferencesService;

    /// <summary>
    /// One source per pull, created in InitializeOfflineClient. Each pull's finally block replaces
    /// its source with a new one, and the matching Cancel method cancels whichever source is
    /// current.
    /// </summary>
    private CancellationTokenSource _pullNotificationsCancellationTokenSource;
    private CancellationTokenSource _pullUserConfigurationCancellationTokenSource;
    private CancellationTokenSource _pullAllNotificationCategoriesCancellationTokenSource;
    private CancellationTokenSource _pullAllNotificationSubcategoriesCancellationTokenSource;
    private CancellationTokenSource _pullSubscriptionsForCurrentUserCancellationTokenSource;
    private CancellationTokenSource _pullFeaturePopupsCancellationTokenSource;
    private CancellationTokenSource _pullAcknowledgedPopupsCancellationTokenSource;
    private CancellationTokenSource _pullUserApplicationsOrderCancellationTokenSource;
    private CancellationTokenSource _pullApplicationGroupsCancellationTokenSource;

    /// <summary>
    /// Set to true only at the end of a successful InitializeOfflineClient; IsReadyForOperations
    /// returns it and ResetOfflineClientStatus clears it.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Only stores dependencies; no store, client or table exists until InitializeOfflineClient is
    /// called.
    /// </summary>
    public DataSyncClient(IAuthorizationService authorizationService, IInternetStateProvider internetState, IDeviceInstallationService deviceInstallationService, ILogger logger, IUserAccountService userAccountService, ISynchronizationService synchronizationService, IUserProfileService userProfileService, IPreferencesService preferencesService)
    {
        _authorizationService = authorizationService;
        _internetState = internetState;
        _deviceInstallationService = deviceInstallationService;
        _logger = logger;
        _userAccountService = userAccountService;
        _synchronizationService = synchronizationService;
        _userProfileService = userProfileService;
        _preferencesService = preferencesService;
    }

    /// <summary>
    /// Returns at once while the ready flag is set. Exceptions are logged rather than thrown and
    /// leave the flag false, so callers check IsReadyForOperations afterwards.
    /// </summary>
    public async Task InitializeOfflineClient(string offlineDbPath, HttpMessageHandler[] httpMessageHandlers)
    {
        try
        {
            if (_isInitialized)
            {
                return;
            }

            // Must be stored before InitializeDataSyncClient runs, because
            // InitializeDataSyncOptions reads this field to build the HTTP pipeline.
            _httpMessageHandlers = httpMessageHandlers;

            InitializeStore(offlineDbPath);
            // Sources are created before any table handle exists, so the first pull always finds a
            // token to pass.
            InitializeCancellationTokensForPullOperations();
            // The provider calls TokenRequestor whenever it needs a token and sends the result in
            // the Authorization header.
            _dataSyncClient = InitializeDataSyncClient(new GenericAuthenticationProvider(TokenRequestor, "Authorization"), _store);

            if (_dataSyncClient != null)
            {
                // Creates the SQLite tables defined in InitializeStore; InitializeTables takes the
                // table handles only after this.
                await _dataSyncClient.InitializeOfflineStoreAsync();
                InitializeTables();
                // Runs before the ready flag is set, so no other method can use the tables while
                // the one-time purges run.
                await PurgeOffLineTablesIfNeeded();
                // Removing before adding keeps exactly one subscription on this client even if the
                // handler was already attached.
                _dataSyncClient.SynchronizationProgress -= SynchronizationProgressHandler;
                _dataSyncClient.SynchronizationProgress += SynchronizationProgressHandler;
                _isInitialized = true;

                return;
            }

            // Reached only when no client was built, which leaves every guarded operation
            // disabled.
            _isInitialized = false;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error initializing datasync offline client", nameof(InitializeOfflineClient));
        }
    }

    /// <summary>
    /// Sends one "RefreshSubscriptions" sync signal per push, not one per item. A successful push of any
    /// subscriptions item sets the flag, and the flag is only acted on and cleared when the whole
    /// push finishes. For example, pushing three subscription changes raises the signal once.
    /// </summary>
    private void SynchronizationProgressHandler(object sender, SynchronizationEventArgs e)
    {
        if (e.EventType == SynchronizationEventType.ItemWasPushed && e.IsSuccessful == true)
        {

            if (e.TableName == "subscriptions")
                _keepWatching = true;
        }
        if (e.EventType == SynchronizationEventType.PushFinished && _keepWatching)
        {
            _synchronizationService.InformToSynchronizeAsync(Core.Enums.PushNotificationAction.RefreshSubscriptions);
            _keepWatching = false;
        }
    }

    /// <summary>
    /// Clears only the ready flag; store, client and tables stay, and the next
    /// InitializeOfflineClient call builds all of them again.
    /// </summary>
    public void ResetOfflineClientStatus()
    {
        _isInitialized = false;
    }

    #region user configuration methods
    /// <summary>
    /// Returns the first local configuration row, or null when there is none, the client is not
    /// ready or the read fails.
    /// </summary>
    public async Task<DataSyncUserConfigurationDto> GetCurrentUserConfigurationAsync()
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return null;
            }

            return await _offlineConfigurations.GetAsyncItems().FirstOrDefaultAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error reading user configuration.", nameof(GetCurrentUserConfigurationAsync));
            return null;
        }
    }

    public async Task PushUserConfigurationAsync()
    {
        try
        {
            // Returns without pushing when offline; the local changes stay queued until a later
            // push.
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            if (_offlineConfigurations == null || _dataSyncClient == null)
            {
                return;
            }

            await _offlineConfigurations.PushItemsAsync();
        }
        catch (PushFailedException pushException)
        {
            // Rejected or conflicting operations are resolved one item at a time instead of being
            // logged as a general failure.
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pushing user configuration.", nameof(PushUserConfigurationAsync));
        }
    }

    public async Task PullUserConfigurationAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineConfigurations.PullItemsAsync(_pullUserConfigurationCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            // A cancel from CancelPullUserConfiguration ends the pull without logging.
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling user configuration.", nameof(PullUserConfigurationAsync));
        }
        finally
        {
            // Replaced on every exit path, so after a cancel the next pull gets a token that is
            // not cancelled.
            _pullUserConfigurationCancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Inserts locally only; the row reaches the server with the next configuration push or
    /// PushAllTablesForCurrentUserAsync. There is no try block here, so exceptions reach the
    /// caller.
    /// </summary>
    public async Task CreateConfigurationForCurrentUserAsync(DataSyncUserConfigurationDto configuration)
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        await _offlineConfigurations.InsertItemAsync(configuration);
    }

    /// <summary>
    /// Replaces the local row with the same id; exceptions reach the caller.
    /// </summary>
    public async Task UpdateConfigurationForCurrentUserAsync(DataSyncUserConfigurationDto configuration)
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        await _offlineConfigurations.ReplaceItemAsync(configuration);
    }
    #endregion

    #region notification categories methods
    /// <summary>
    /// Local snapshot in stored order; GetAllNotificationGategoriesFromRemoteAsync returns a sorted
    /// list.
    /// </summary>
    public async Task<List<DataSyncNotificationCategoryDto>> GetAllNotificationCategoriesAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncNotificationCategoryDto>();
        }

        return await _offlineNotificationCategories.GetAsyncItems().ToListAsync();
    }

    public async Task<List<DataSyncNotificationSubCategoryDto>> GetAllNotificationSubCategoriesAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncNotificationSubCategoryDto>();
        }

        return await _offlineNotificationSubCategories.GetAsyncItems().ToListAsync();
    }

    /// <summary>
    /// Online, reads straight from the server through the remote table and bypasses the local copy;
    /// offline, it falls back to the local table. Both paths sort ascending by CategoryOrderBy.
    /// With no try block, a failed remote read throws to the caller.
    /// </summary>
    public async Task<List<DataSyncNotificationCategoryDto>> GetAllNotificationGategoriesFromRemoteAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncNotificationCategoryDto>();
        }

        // Uses the online state the provider last recorded; unlike PullNotificationsAsync, this
        // method does not refresh it first.
        if (!_internetState.IsOnline)
        {
            return await _offlineNotificationCategories.GetAsyncItems().OrderBy(x => x.CategoryOrderBy).ToListAsync();
        }

        return await RemoteNotificationCategories.GetAsyncItems().OrderBy(x => x.CategoryOrderBy).ToListAsync();
    }

    public async Task PushAllNotificationCategoriesAsync()
    {
        try
        {
            // Both guards return quietly, leaving any queued category changes for a later push.
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineNotificationCategories.PushItemsAsync();
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pushing notification categories.", nameof(PushAllNotificationCategoriesAsync));
        }
    }

    /// <summary>
    /// Follows the shared pull pattern: return when offline, send push conflicts to
    /// ConflictResolution, end quietly on cancellation, and replace the token source in finally.
    /// </summary>
    public async Task PullAllNotificationCategoriesAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineNotificationCategories.PullItemsAsync(_pullAllNotificationCategoriesCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling notification categories.", nameof(PullAllNotificationCategoriesAsync));
        }
        finally
        {
            _pullAllNotificationCategoriesCancellationTokenSource = new CancellationTokenSource();
        }
    }
    #endregion

    #region subcategories methods
    public async Task PullAllNotificationSubCategoriesAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            // Saves the pull position after every 25 received items, so a cancelled or failed pull
            // keeps the progress already stored.
            PullOptions options = new()
            {
                WriteDeltaTokenInterval = 25
            };

            await _offlineNotificationSubCategories.PullItemsAsync(options, _pullAllNotificationSubcategoriesCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling notificaiton subcategories.", nameof(PullAllNotificationSubCategoriesAsync));
        }
        finally
        {
            _pullAllNotificationSubcategoriesCancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Returns the Name of the first matching subcategory, or an empty string when not ready or
    /// when nothing matches; query exceptions reach the caller.
    /// </summary>
    public async Task<string> GetSubCategoryNameAsync(string subcategoryId)
    {
        if (!IsReadyForOperations())
        {
            return string.Empty;
        }

        List<DataSyncNotificationSubCategoryDto> results = await _offlineNotificationSubCategories.Where(x => x.Id == subcategoryId).ToListAsync();

        if (results is null)
        {
            return string.Empty;
        }

        return results.Any() ? results.First().Name : string.Empty;
    }

    public async Task<List<DataSyncNotificationSubCategoryDto>> GetSubcategoriesAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncNotificationSubCategoryDto>();
        }

        return await _offlineNotificationSubCategories.ToListAsync();
    }

    /// <summary>
    /// Filters locally by parent category id; an unknown id gives an empty list.
    /// </summary>
    public async Task<List<DataSyncNotificationSubCategoryDto>> GetSubcategoriesAsync(string categoryId)
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncNotificationSubCategoryDto>();
        }

        return await _offlineNotificationSubCategories.Where(x => x.NotificationCategoryId == categoryId).ToListAsync();
    }
    #endregion

    #region user subscription methods
    /// <summary>
    /// Every local subscription row, active or not; an empty list when not ready.
    /// </summary>
    public async Task<List<DataSyncUserSubscriptionDto>> GetUserSubscriptionsAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncUserSubscriptionDto>();
        }

        return await _offlineSubscriptions.GetAsyncItems().ToListAsync();
    }

    public async Task<List<DataSyncUserSubscriptionDto>> GetUserActiveSubscriptionsAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncUserSubscriptionDto>();
        }

        // Returns only subscriptions whose IsActive flag is set.
        return await _offlineSubscriptions.GetAsyncItems().Where(s => s.IsActive).ToListAsync();
    }

    /// <summary>
    /// Local replace only. The change waits for PushSubscriptionsForCurrentUserAsync, whose
    /// successful push raises the refresh signal through SynchronizationProgressHandler.
    /// </summary>
    public async Task UpdateSubscriptionForCurrentUserAsync(DataSyncUserSubscriptionDto subscription)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return;
            }

            await _offlineSubscriptions.ReplaceItemAsync(subscription);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error initializing datasync offline client", nameof(UpdateSubscriptionForCurrentUserAsync));
        }
    }
    public async Task PushSubscriptionsForCurrentUserAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineSubscriptions.PushItemsAsync();
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pushing subscriptions.", nameof(PushSubscriptionsForCurrentUserAsync));
        }
    }

    /// <summary>
    /// Uses its own token source, so CancelPullSubscriptionsForCurrentUser stops only this pull.
    /// </summary>
    public async Task PullSubscriptionsForCurrentUserAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineSubscriptions.PullItemsAsync(_pullSubscriptionsForCurrentUserCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling subscriptions.", nameof(PullSubscriptionsForCurrentUserAsync));
        }
        finally
        {
            _pullSubscriptionsForCurrentUserCancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Starts the category, subscription and subcategory pulls together and waits for all three.
    /// Each pull catches its own errors, so one failure or cancellation does not stop the others.
    /// </summary>
    public async Task PullNotificationsInfrascructureAsync()
    {
        _logger.LogCustomEventToAppInsights($"PullNotificationsInfrascructureAsync start.");

        Task subscriptionsTask = PullAllNotificationCategoriesAsync();
        Task subCategoriesTask = PullSubscriptionsForCurrentUserAsync();
        Task notificationsTask = PullAllNotificationSubCategoriesAsync();
        await Task.WhenAll(subscriptionsTask, subCategoriesTask, notificationsTask);

        _logger.LogCustomEventToAppInsights($"PullNotificationsInfrascructureAsync end.");
    }
    #endregion

    #region notifications methods
    /// <summary>
    /// Pushes local notification changes and then pulls, both under the shared lock, so the local
    /// table reflects the server after the push. A failed push skips the pull and goes to
    /// ConflictResolution.
    /// </summary>
    public async Task PushNotificationsAsync()
    {
        // The guards sit outside the try, so an early return never reaches the finally that
        // releases a lock this call has not taken.
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            await _offlineNotifications.PushItemsAsync();
            await _offlineNotifications.PullItemsAsync(_pullNotificationsCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pushing notifications.", nameof(PushNotificationsAsync));
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    public async Task PullNotificationsAsync()
    {
        // Refreshes the online state before the check, so the pull does not rely on an old online
        // flag.
        await _internetState.InvalidateOnlineStateAsync();
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            await _offlineNotifications.PullItemsAsync(_pullNotificationsCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling notifications.", nameof(PullNotificationsAsync));
        }
        finally
        {
            // The token source is replaced before the lock is released, so the next caller waiting
            // on the lock already sees the new token.
            _pullNotificationsCancellationTokenSource = new CancellationTokenSource();
            _semaphoreSlim.Release();
        }
    }

    public async Task PurgeNotificationsAsync()
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            // Discards queued notification changes as part of the purge, so purged edits are not
            // pushed afterwards.
            await _offlineNotifications.PurgeItemsAsync(string.Empty, new PurgeOptions { DiscardPendingOperations = true });
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error reseting notifications.", nameof(PurgeNotificationsAsync));
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Applies the optional filter, sorts newest first by WhenReceived, skips startIndex rows, then
    /// takes endIndex rows, so endIndex acts as a page size. For example, startIndex 20 and
    /// endIndex 20 return the 21st to 40th newest. Any failure returns an empty collection without
    /// logging.
    /// </summary>
    public async Task<ConcurrentObservableCollection<DataSyncNotificationDto>> GetAllNotificationsForCurrentUserByRangeAsync(int startIndex, int endIndex, Expression<Func<DataSyncNotificationDto, bool>> filterQuery)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return new ConcurrentObservableCollection<DataSyncNotificationDto>();
            }

            ConcurrentObservableCollection<DataSyncNotificationDto> result;
            if (filterQuery is not null)
            {
                result = await _offlineNotifications.Where(filterQuery)
                                            .OrderByDescending(n => n.WhenReceived)
                                            .Skip(startIndex)
                                            .Take(endIndex).ToObservableCollection();
            }
            else
            {
                result = await _offlineNotifications.OrderByDescending(n => n.WhenReceived)
                                            .Skip(startIndex)
                                            .Take(endIndex).ToObservableCollection();
            }

            return result;
        }
        catch
        {
            return new ConcurrentObservableCollection<DataSyncNotificationDto>();
        }
    }

    /// <summary>
    /// Looks up one notification by id; any failure while reading gives null.
    /// </summary>
    public async Task<DataSyncNotificationDto> GetNotificationByIdAsync(string notificationId)
    {
        if (!IsReadyForOperations())
        {
            return null;
        }

        try
        {
            return await _offlineNotifications.GetItemAsync(notificationId);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The query keeps high-priority unread notifications, and the loop counts only those received
    /// strictly after lastSeenNotificationTime. For example, with lastSeen 10:00 and matches
    /// received at 09:50, 10:00 and 10:15, only the 10:15 one counts, giving 1.
    /// </summary>
    public async Task<long> GetUnSeenImportantNotificationsCountAsync(DateTime lastSeenNotificationTime)
    {
        if (!IsReadyForOperations())
        {
            return 0;
        }

        try
        {
            List<DataSyncNotificationDto> notifications = await _offlineNotifications.Where(s => s.Priority == Core.Enums.NotificationsPriorityType.High && !s.IsRead).ToListAsync();
            List<DataSyncNotificationDto> unSeenNotifications = new List<DataSyncNotificationDto>();

            foreach (DataSyncNotificationDto notification in notifications)
            {
                //compare and add notification to the list
                if (DateTime.Compare(lastSeenNotificationTime, notification.WhenReceived) < 0)
                {
                    unSeenNotifications.Add(notification);
                }
            }
            return unSeenNotifications.Count;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error get unseen important notifications.", nameof(GetUnSeenImportantNotificationsCountAsync));
            return 0;
        }
    }

    public async Task<DataSyncNotificationDto> GetLastUnreadSurveyNotification(DateTime lastSeenNotificationTime)
    {
        if (!IsReadyForOperations())
        {
            return null;
        }

        try
        {
            // Takes at most one row after sorting newest first, so SingleOrDefault returns that
            // row or null and never meets duplicates. The time comparison is strict, as in the
            // unseen count.
            return (await _offlineNotifications
                            .Where(n => n.NotificationCategoryId == SURVEY_CATEGORY_ID
                                                    && !n.IsRead
                                                    && n.WhenReceived > lastSeenNotificationTime)
                            .OrderByDescending(n => n.WhenReceived)
                            .Take(1)
                            .ToListAsync())
                            .SingleOrDefault();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error GetLastUnreadSurveyNotification.", nameof(GetLastUnreadSurveyNotification));
            return null;
        }
    }

    /// <summary>
    /// Returns 0 when not ready or on any error, as well as when nothing is unread.
    /// </summary>
    public async Task<long> GetUnreadNotificationsCountAsync()
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return 0;
            }

            return await _offlineNotifications.Where(s => !s.IsRead).LongCountAsync();
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// A null filter counts the whole table with CountItemsAsync; otherwise only rows matching the
    /// expression are counted. Any error gives 0.
    /// </summary>
    public async Task<long> GetTotalNotificationsCountByFilteringAsync(Expression<Func<DataSyncNotificationDto, bool>> filterQuery)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return 0;
            }

            long result;
            if (filterQuery is not null)
            {
                result = await _offlineNotifications.Where(filterQuery).LongCountAsync();
            }
            else
            {
                result = await _offlineNotifications.CountItemsAsync();
            }

            return result;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Narrows the long count to int; the method it calls already turns errors into 0.
    /// </summary>
    public async Task<int> GetUnreadNotificationsCountAsIntAsync()
    {
        try
        {
            return (int)(await GetUnreadNotificationsCountAsync());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting unread notifications.", nameof(GetUnreadNotificationsCountAsIntAsync));
            return 0;
        }
    }

    /// <summary>
    /// Replaces items one by one. An exception stops the loop, so earlier items stay replaced and
    /// later ones are not tried.
    /// </summary>
    public async Task UpdateNotificationsAsync(IEnumerable<DataSyncNotificationDto> notifications)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return;
            }

            foreach (DataSyncNotificationDto notification in notifications)
            {
                await _offlineNotifications.ReplaceItemAsync(notification);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating notifications.", nameof(UpdateNotificationsAsync));
        }
    }

    /// <summary>
    /// Deletes one by one with the same stop-on-first-error behaviour; deletions stay queued until
    /// pushed.
    /// </summary>
    public async Task DeleteNotificationsAsync(IEnumerable<DataSyncNotificationDto> notifications)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return;
            }

            foreach (DataSyncNotificationDto notification in notifications)
            {
                await _offlineNotifications.DeleteItemAsync(notification);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting notifications.", nameof(DeleteNotificationsAsync));
        }
    }
    #endregion

    #region notification categories methods
    /// <summary>
    /// Returns the first category whose Id matches, or null when there is none, the client is not
    /// ready or the read fails.
    /// </summary>
    public async Task<DataSyncNotificationCategoryDto> GetCategoryByIdAsync(string categoryId)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return null;
            }

            List<DataSyncNotificationCategoryDto> result = await _offlineNotificationCategories.Where(x => x.Id == categoryId)
                                .ToListAsync();

            return result.Count > 0 ? result[0] : null;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error get category data.", nameof(GetCategoryByIdAsync));
            return null;
        }
    }

    /// <summary>
    /// Finds a category by exact Name, then collects the Ids of subcategories that point at the
    /// first match. If two categories share the name, only the first one found is used; an unknown
    /// name returns an empty list.
    /// </summary>
    public async Task<List<string>> GetSubcategoriesByCategoryNameAsync(string categoryName)
    {
        List<string> subcategoryIds = new List<string>();
        try
        {
            if (!IsReadyForOperations())
            {
                return subcategoryIds;
            }

            var category = await _offlineNotificationCategories.Where(x => x.Name == categoryName)
                .ToListAsync();
            if (category.Count > 0)
            {
                List<DataSyncNotificationSubCategoryDto> subcategories = await _offlineNotificationSubCategories.Where(x => x.NotificationCategoryId == category[0].Id)
                  .ToListAsync();

                subcategoryIds = subcategories.Select(x => x.Id).ToList();
            }

            return subcategoryIds;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error get subcategories by category name.", nameof(GetSubcategoriesByCategoryNameAsync));
            return subcategoryIds;
        }
    }
    #endregion

    /// <summary>
    /// Takes the shared lock, so it waits behind any notification sync, purge or all-table push in
    /// progress.
    /// </summary>
    public async Task PullFeaturePopupsAsync()
    {
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            await _offlineFeaturePopups.PullItemsAsync(_pullFeaturePopupsCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling feature popups.", nameof(PullFeaturePopupsAsync));
        }
        finally
        {
            _pullFeaturePopupsCancellationTokenSource = new CancellationTokenSource();
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Same locking and cancellation pattern as PullFeaturePopupsAsync, with its own token source.
    /// </summary>
    public async Task PullAcknowledgedPopupsAsync()
    {
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            await _offlineAcknowledgedPopups.PullItemsAsync(_pullAcknowledgedPopupsCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling acknowledged popups.", nameof(PullAcknowledgedPopupsAsync));
        }
        finally
        {
            _pullAcknowledgedPopupsCancellationTokenSource = new CancellationTokenSource();
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Local read only; errors are logged and give an empty collection.
    /// </summary>
    public async Task<ConcurrentObservableCollection<DataSyncFeaturePopupDto>> GetFeaturePopupsAsync()
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return new ConcurrentObservableCollection<DataSyncFeaturePopupDto>();
            }

            return await _offlineFeaturePopups.ToObservableCollection();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while retrieving feature popups", nameof(GetFeaturePopupsAsync));
            return new ConcurrentObservableCollection<DataSyncFeaturePopupDto>();
        }
    }

    /// <summary>
    /// Online, reads acknowledged popups from the server through a new remote table handle on every
    /// call; offline, it reads the local copy.
    /// </summary>
    public async Task<ConcurrentObservableCollection<DataSyncAcknowledgedPopupDto>> GetAcknowledgedPopupsAsync()
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return new ConcurrentObservableCollection<DataSyncAcknowledgedPopupDto>();
            }

            if (!_internetState.IsOnline)
            {
                return await _offlineAcknowledgedPopups.ToObservableCollection();
            }

            return await _dataSyncClient.GetRemoteTable<DataSyncAcknowledgedPopupDto>().ToObservableCollection();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while retrieving acknowledged popups", nameof(GetAcknowledgedPopupsAsync));
            return new ConcurrentObservableCollection<DataSyncAcknowledgedPopupDto>();
        }
    }

    /// <summary>
    /// Fills FeaturePopup from the local feature popup table before inserting, so the stored
    /// acknowledgement carries its popup. The insert is local, and PushAcknowledgedPopupsAsync
    /// sends it.
    /// </summary>
    public async Task MarkPopupAsReadAsync(DataSyncAcknowledgedPopupDto acknowledgedPopupDto)
    {
        try
        {
            if (!IsReadyForOperations())
            {
                return;
            }

            acknowledgedPopupDto.FeaturePopup = await GetFeaturePopupByIdAsync(acknowledgedPopupDto.FeaturePopupId);

            await _offlineAcknowledgedPopups.InsertItemAsync(acknowledgedPopupDto);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while marking feature popup as read", nameof(MarkPopupAsReadAsync));
        }
    }

    /// <summary>
    /// Push failures are only logged here; a PushFailedException is not passed to
    /// ConflictResolution.
    /// </summary>
    public async Task PushAcknowledgedPopupsAsync()
    {
        try
        {
            if (!IsReadyForOperations() || !_internetState.IsOnline)
            {
                return;
            }

            await _offlineAcknowledgedPopups.PushItemsAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error while pushing acknowledged popups", nameof(PushAcknowledgedPopupsAsync));
        }
    }

    /// <summary>
    /// Reads from the local table only; its callers handle any exception.
    /// </summary>
    private async Task<DataSyncFeaturePopupDto> GetFeaturePopupByIdAsync(string id)
    {
        return await _offlineFeaturePopups.GetItemAsync(id);
    }

    /// <summary>
    /// Pulls the shared application groups, which the endpoint resolver maps to the path outside
    /// the current user's; a cancellation ends without logging.
    /// </summary>
    public async Task PullApplicationGroupsAsync()
    {
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _offlineApplicationGroups.PullItemsAsync(_pullUserApplicationsOrderCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pulling applications groups", nameof(PullApplicationGroupsAsync));
        }
        finally
        {
            _pullUserApplicationsOrderCancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Unlike the other readers, this one logs a warning when the client is not ready before
    /// returning an empty list.
    /// </summary>
    public async Task<List<DataSyncApplicationGroupDto>> GetApplicationGroupsAsync()
    {
        if (!IsReadyForOperations())
        {
            _logger.LogWarning("IsReadyForOperations = false. Returned empty apps group", nameof(GetApplicationGroupsAsync));
            return new List<DataSyncApplicationGroupDto>();
        }

        try
        {
            return await _offlineApplicationGroups.GetAsyncItems().ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting applications groups", nameof(GetApplicationGroupsAsync));
            return new List<DataSyncApplicationGroupDto>();
        }
    }

    /// <summary>
    /// Sends queued application order changes; conflicts go to ConflictResolution and a
    /// cancellation ends without logging.
    /// </summary>
    public async Task PushUserApplicationsOrderAsync()
    {
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _offlineUserApplicationsOrder.PushItemsAsync(_pullApplicationGroupsCancellationTokenSource.Token);
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            if (ex is TaskCanceledException || ex is OperationCanceledException)
            {
                return;
            }

            _logger.LogError(ex, "Error pushing applications order", nameof(PushUserApplicationsOrderAsync));
        }
        finally
        {
            _pullApplicationGroupsCancellationTokenSource = new CancellationTokenSource();
        }
    }

    /// <summary>
    /// Passes no cancellation token, so none of the Cancel methods affects this pull.
    /// </summary>
    public async Task PullUserApplicationsOrderAsync()
    {
        if (!IsReadyForOperations() || !_internetState.IsOnline)
        {
            return;
        }

        try
        {
            await _offlineUserApplicationsOrder.PullItemsAsync();
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pulling applications order", nameof(PullUserApplicationsOrderAsync));
        }
    }

    /// <summary>
    /// Local read; errors are logged and give an empty list.
    /// </summary>
    public async Task<List<DataSyncUserApplicationsOrderDto>> GetUserApplicationsOrderAsync()
    {
        if (!IsReadyForOperations())
        {
            return new List<DataSyncUserApplicationsOrderDto>();
        }

        try
        {
            return await _offlineUserApplicationsOrder.GetAsyncItems().ToListAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error getting applications order", nameof(GetUserApplicationsOrderAsync));
            return new List<DataSyncUserApplicationsOrderDto>();
        }
    }

    /// <summary>
    /// Local replace, queued for the next push; errors are logged, not thrown.
    /// </summary>
    public async Task UpdateUserApplicationsOrderAsync(DataSyncUserApplicationsOrderDto userApplicationOrder)
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        try
        {
            await _offlineUserApplicationsOrder.ReplaceItemAsync(userApplicationOrder);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error updating user applications order", nameof(UpdateUserApplicationsOrderAsync));
        }
    }

    /// <summary>
    /// Local insert, queued for the next push; errors are logged, not thrown.
    /// </summary>
    public async Task CreateUserApplicationsOrderAsync(DataSyncUserApplicationsOrderDto userApplicationsOrder)
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        try
        {
            await _offlineUserApplicationsOrder.InsertItemAsync(userApplicationsOrder);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error creating user applications order", nameof(CreateUserApplicationsOrderAsync));
        }
    }

    /// <summary>
    /// Deletes one by one; an exception stops the loop after logging, leaving later items
    /// untouched.
    /// </summary>
    public async Task DeleteUserApplicationsOrderAsync(IEnumerable<DataSyncUserApplicationsOrderDto> userApplicationsOrder)
    {
        if (!IsReadyForOperations())
        {
            return;
        }

        try
        {
            foreach (DataSyncUserApplicationsOrderDto order in userApplicationsOrder)
            {
                await _offlineUserApplicationsOrder.DeleteItemAsync(order);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting user application order.", nameof(DeleteUserApplicationsOrderAsync));
        }
    }

    /// <summary>
    /// Purges all local data first, while the table handles still exist, then drops the handles and
    /// disposes the client and the HTTP handlers. Nulling the handles first would make every purge
    /// skip on its null check.
    /// </summary>
    public async Task DisposeAsync()
    {
        await PurgeLocalDbAsync();

        _remoteNotificationCategories = null;
        _offlineNotifications = null;
        _offlineNotificationCategories = null;
        _offlineConfigurations = null;
        _offlineNotificationSubCategories = null;
        _offlineSubscriptions = null;
        _offlineFeaturePopups = null;
        _offlineAcknowledgedPopups = null;
        _offlineUserApplications = null;
        _offlineUserApplicationsOrder = null;
        _offlineApplicationGroups = null;

        try
        {
            // One try covers both steps, so an error disposing the client leaves the handlers
            // undisposed in this call.
            _dataSyncClient?.Dispose();
            _dataSyncClient = null;

            if (_httpMessageHandlers != null)
            {
                foreach (var httpMessageHandler in _httpMessageHandlers)
                {
                    httpMessageHandler?.Dispose();
                }

                _httpMessageHandlers = null;
            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error when disposing DataSync client.", nameof(DisposeAsync));
        }
    }

    /// <summary>
    /// Takes the shared lock, then purges each table that exists and discards its queued changes.
    /// The null checks let this run before initialization; a single try means one failing purge
    /// skips every table after it.
    /// </summary>
    public async Task PurgeLocalDbAsync()
    {
        try
        {
            await _semaphoreSlim.WaitAsync();

            var options = new PurgeOptions
            {
                DiscardPendingOperations = true
            };

            if (_offlineNotifications != null)
            {
                await _offlineNotifications.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineNotificationCategories != null)
            {
                await _offlineNotificationCategories.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineConfigurations != null)
            {
                await _offlineConfigurations.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineNotificationSubCategories != null)
            {
                await _offlineNotificationSubCategories.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineSubscriptions != null)
            {
                await _offlineSubscriptions.PurgeItemsAsync(string.Empty, options);
            }
            if (_offlineFeaturePopups != null)
            {
                await _offlineFeaturePopups.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineAcknowledgedPopups != null)
            {
                await _offlineAcknowledgedPopups.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineUserApplications != null)
            {
                await _offlineUserApplications.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineUserApplicationsOrder != null)
            {
                await _offlineUserApplicationsOrder.PurgeItemsAsync(string.Empty, options);
            }

            if (_offlineApplicationGroups != null)
            {
                await _offlineApplicationGroups.PurgeItemsAsync(string.Empty, options);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error purging tables.", nameof(PurgeLocalDbAsync));
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    /// <summary>
    /// Null when no client exists; otherwise the number of operations queued across all tables.
    /// </summary>
    public long? GetPendingOperations()
    {
        return _dataSyncClient?.PendingOperations;
    }

    /// <summary>
    /// For each failed operation, an update that came back with a server copy is cancelled and the
    /// local item replaced by that copy. An update without one, and any other kind, is cancelled
    /// and the local change dropped. For example, a push failing on one such update and one insert
    /// keeps the server row and loses the insert.
    /// </summary>
    private async Task ConflictResolution(PushFailedException exception)
    {
        // A missing push result or error list is treated as no errors.
        foreach (TableOperationError error in exception.PushResult?.Errors ?? Array.Empty<TableOperationError>())
        {
            try
            {
                if (error.OperationKind == TableOperationKind.Update)
                {
                    if (error.Result != null)
                    {
                        await error.CancelAndUpdateItemAsync(error.Result);
                    }
                    else
                    {
                        await error.CancelAndDiscardItemAsync();
                    }
                }
                else
                {
                    await error.CancelAndDiscardItemAsync();
                }
            }
            catch (Exception ex)
            {
                // A failed resolution is logged and the loop moves on, so each error still gets
                // its own log entry below.
                _logger.LogError(ex, $"Conflict resolution failed.", nameof(ConflictResolution));
            }

            _logger.LogError($"Error executing sync operation. Item: {error.TableName} ({error.Item["id"]}). Operation discarded.", nameof(ConflictResolution));
        }

        // A push failure that reports an empty error list gets one extra log entry carrying the
        // push status.
        if (exception.PushResult is not null)
        {
            if (exception.PushResult.Errors?.Count == 0)
            {
                _logger.LogError(exception, $"Conflict resolution failed with errors 0: {exception.PushResult?.Status}", nameof(ConflictResolution));
            }
        }
    }

    /// <summary>
    /// The authentication provider calls this whenever it needs a token. A failed or null token
    /// read is logged and turned into ArgumentNullException, which then surfaces from the request
    /// that needed the token.
    /// </summary>
    private Func<Task<AuthenticationToken>> TokenRequestor => async () =>
    {
        AccessTokenInfo tokenInfo;
        try
        {
            tokenInfo = await _authorizationService.GetTokenInfo();
        }
        catch (Exception ex)
        {
            Dictionary<string, string> props = new Dictionary<string, string>();
            props.Add("error", ex.Message.ToString());
            _logger.LogCustomEventToAppInsights($"Error reading auth token info.", props);
            _logger.LogError(ex, "Error reading auth token info.", nameof(TokenRequestor));
            throw new ArgumentNullException(nameof(tokenInfo));
        }

        if (tokenInfo is null)
        {
            _logger.LogCustomEventToAppInsights($"Auth token info is null.", null);
            _logger.LogError("Auth token info is null.", nameof(TokenRequestor));
            throw new ArgumentNullException(nameof(tokenInfo));
        }

        // Updates _userId and _accountName before they are copied into the token; when the claims
        // are missing, the earlier values are used.
        GetUserDetailsFromToken(tokenInfo.AccessToken);
        return new AuthenticationToken
        {
            DisplayName = _accountName,
            UserId = _userId,
            ExpiresOn = tokenInfo.ExpiresAtUtc,
            Token = tokenInfo.AccessToken
        };
    };

    private void InitializeStore(string offlineDbPath)
    {
        // Builds a file URI connection string with mode=rwc, which SQLite reads as open for
        // reading and writing and create if absent.
        UriBuilder uriBuilder = new()
        {
            Scheme = "file",
            Path = offlineDbPath,
            Query = "?mode=rwc"
        };

        var connectionString = uriBuilder.Uri.ToString();
        _store = new OfflineSQLiteStore(connectionString);
        // Every DTO type that gets an offline table in InitializeTables is defined here first.
        _store.DefineTable<DataSyncNotificationDto>();
        _store.DefineTable<DataSyncNotificationCategoryDto>();
        _store.DefineTable<DataSyncUserConfigurationDto>();
        _store.DefineTable<DataSyncNotificationSubCategoryDto>();
        _store.DefineTable<DataSyncUserSubscriptionDto>();
        _store.DefineTable<DataSyncFeaturePopupDto>();
        _store.DefineTable<DataSyncAcknowledgedPopupDto>();
        _store.DefineTable<DataSyncUserApplicationDto>();
        _store.DefineTable<DataSyncUserApplicationsOrderDto>();
        _store.DefineTable<DataSyncApplicationGroupDto>();
    }

    private void InitializeCancellationTokensForPullOperations()
    {
        _pullNotificationsCancellationTokenSource = new CancellationTokenSource();
        _pullUserConfigurationCancellationTokenSource = new CancellationTokenSource();
        _pullAllNotificationCategoriesCancellationTokenSource = new CancellationTokenSource();
        _pullAllNotificationSubcategoriesCancellationTokenSource = new CancellationTokenSource();
        _pullSubscriptionsForCurrentUserCancellationTokenSource = new CancellationTokenSource();
        _pullFeaturePopupsCancellationTokenSource = new CancellationTokenSource();
        _pullAcknowledgedPopupsCancellationTokenSource = new CancellationTokenSource();
        _pullUserApplicationsOrderCancellationTokenSource = new CancellationTokenSource();
        _pullApplicationGroupsCancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Cancels only the current source. If no pull is running, the next pull starts with this
    /// cancelled token, ends without logging, and its finally installs a new source.
    /// </summary>
    public void CancelPullNotifications()
    {
        try
        {
            if (_pullNotificationsCancellationTokenSource != null)
            {
                _pullNotificationsCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling notifications pulling.", nameof(CancelPullNotifications));
        }
    }

    public void CancelPullUserConfiguration()
    {
        try
        {
            if (_pullUserConfigurationCancellationTokenSource != null)
            {
                _pullUserConfigurationCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling user configuration pulling.", nameof(CancelPullUserConfiguration));
        }
    }

    public void CancelPullAllNotificationCategories()
    {
        try
        {
            if (_pullAllNotificationCategoriesCancellationTokenSource != null)
            {
                _pullAllNotificationCategoriesCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling all notification categories pulling.", nameof(CancelPullAllNotificationCategories));
        }
    }

    public void CancelPullAllNotificationSubcategories()
    {
        try
        {
            if (_pullAllNotificationSubcategoriesCancellationTokenSource != null)
            {
                _pullAllNotificationSubcategoriesCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling all notification sub-categories pulling.", nameof(CancelPullAllNotificationSubcategories));
        }
    }

    public void CancelPullSubscriptionsForCurrentUser()
    {
        try
        {
            if (_pullSubscriptionsForCurrentUserCancellationTokenSource != null)
            {
                _pullSubscriptionsForCurrentUserCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling pulling of subscriptions for current user.", nameof(CancelPullSubscriptionsForCurrentUser));
        }
    }

    public void CancelPullFeaturePopups()
    {
        try
        {
            if (_pullFeaturePopupsCancellationTokenSource != null)
            {
                _pullFeaturePopupsCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling pulling of feature popups.", nameof(CancelPullFeaturePopups));
        }
    }

    public void CancelPullAcknowledgedPopups()
    {
        try
        {
            if (_pullAcknowledgedPopupsCancellationTokenSource != null)
            {
                _pullAcknowledgedPopupsCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling pulling of acknowledged popups.", nameof(CancelPullAcknowledgedPopups));
        }
    }

    public void CancelPullUserApplicationsOrder()
    {
        try
        {
            if (_pullUserApplicationsOrderCancellationTokenSource != null)
            {
                _pullUserApplicationsOrderCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling user applications order pulling.", nameof(CancelPullUserApplicationsOrder));
        }
    }

    public void CancelPullApplicationGroups()
    {
        try
        {
            if (_pullApplicationGroupsCancellationTokenSource != null)
            {
                _pullApplicationGroupsCancellationTokenSource.Cancel();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while canceling applications groups pulling.", nameof(CancelPullApplicationGroups));
        }
    }

    /// <summary>
    /// Each cancel method catches its own errors, so one failure does not stop the rest.
    /// </summary>
    public void CancelAllDataPulling()
    {
        CancelPullNotifications();
        CancelPullUserConfiguration();
        CancelPullAllNotificationCategories();
        CancelPullAllNotificationSubcategories();
        CancelPullSubscriptionsForCurrentUser();
        CancelPullFeaturePopups();
        CancelPullAcknowledgedPopups();
        CancelPullUserApplicationsOrder();
        CancelPullApplicationGroups();
    }

    /// <summary>
    /// Parses the JWT and copies the two claim values only when both are present. The exception
    /// thrown for a missing claim is caught by this method's own catch, so the fields keep their
    /// earlier values and the token is still issued.
    /// </summary>
    private void GetUserDetailsFromToken(string token)
    {
        try
        {
            JwtSecurityToken tokenInJwt = new JwtSecurityTokenHandler().ReadJwtToken(token);

            Claim dalvinorEmpIdClaim = tokenInJwt.Claims.FirstOrDefault(claim => claim.Type == DALVINOR_EMPI_ID_CLAIM_TYPE);
            Claim winAccountNameClaim = tokenInJwt.Claims.FirstOrDefault(claim => claim.Type == WIN_ACCOUNT_NAME_CLAIM_TYPE);

            if (dalvinorEmpIdClaim != null && winAccountNameClaim != null)
            {
                _userId = dalvinorEmpIdClaim.Value;
                _accountName = winAccountNameClaim.Value;
            }
            else
            {
                _logger.LogError($"User has no apaempid parameter.", nameof(GetUserDetailsFromToken));
                throw new ArgumentException("User has no apaempid parameter.");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Error reading user details from token.", nameof(GetUserDetailsFromToken));
        }
    }
    /// <summary>
    /// Returns null only when no options were built; InitializeOfflineClient then leaves the ready
    /// flag false.
    /// </summary>
    private DatasyncClient InitializeDataSyncClient(AuthenticationProvider authProvider, OfflineSQLiteStore store)
    {
        var datasyncOptions = InitializeDataSyncOptions(store);

        if (datasyncOptions != null)
        {
            return new DatasyncClient(ApiConfiguration.BASE_URL, authProvider, datasyncOptions);
        }

        return null;
    }
    private DatasyncClientOptions InitializeDataSyncOptions(OfflineSQLiteStore store)
    {
        // A missing installation id is logged as a warning and sent empty rather than stopping
        // setup.
        string installationId = _deviceInstallationService.GetDeviceInstallation()?.InstallationId ?? string.Empty;

        if (string.IsNullOrEmpty(installationId))
        {
            _logger.LogWarning("Installation ID is empty.", nameof(InitializeDataSyncOptions));
        }

        // New item ids are hyphenated GUIDs. The resolver lowercases the table name and sends
        // categories, subcategories and applicationgroups to shared paths, and every other table
        // to the current user's path. For example, "Categories" becomes /api/v1.0/categories and
        // "notifications" becomes /api/v1.0/currentUser/notifications.
        return new DatasyncClientOptions
        {
            HttpPipeline = _httpMessageHandlers,
            IdGenerator = table => Guid.NewGuid().ToString("D"),
            OfflineStore = store,
            ParallelOperations = NUMBER_OF_PARALLEL_OPERATIONS,
            InstallationId = installationId,
            TableEndpointResolver = (table) => table.ToLowerInvariant() == "categories" || table.ToLowerInvariant() == "subcategories" || table.ToLowerInvariant() == "applicationgroups"
                        ? $"/api/v1.0/{table.ToLowerInvariant()}"
                        : $"/api/v1.0/currentUser/{table.ToLowerInvariant()}"
        };
    }
    /// <summary>
    /// The ?. yields null handles instead of throwing when no client exists;
    /// InitializeOfflineClient calls this only after building one.
    /// </summary>
    private void InitializeTables()
    {
        _offlineNotifications = _dataSyncClient?.GetOfflineTable<DataSyncNotificationDto>();
        _offlineNotificationCategories = _dataSyncClient?.GetOfflineTable<DataSyncNotificationCategoryDto>();
        _offlineConfigurations = _dataSyncClient?.GetOfflineTable<DataSyncUserConfigurationDto>();
        _offlineNotificationSubCategories = _dataSyncClient?.GetOfflineTable<DataSyncNotificationSubCategoryDto>();
        _offlineSubscriptions = _dataSyncClient?.GetOfflineTable<DataSyncUserSubscriptionDto>();
        _offlineFeaturePopups = _dataSyncClient?.GetOfflineTable<DataSyncFeaturePopupDto>();
        _offlineAcknowledgedPopups = _dataSyncClient?.GetOfflineTable<DataSyncAcknowledgedPopupDto>();
        _offlineUserApplications = _dataSyncClient?.GetOfflineTable<DataSyncUserApplicationDto>();
        _offlineUserApplicationsOrder = _dataSyncClient?.GetOfflineTable<DataSyncUserApplicationsOrderDto>();
        _offlineApplicationGroups = _dataSyncClient?.GetOfflineTable<DataSyncApplicationGroupDto>();
    }

    /// <summary>
    /// On first launch nothing is purged and both refresh flags are set. On later launches, each
    /// flag still unset triggers a one-time purge of its table, queued changes included, and is
    /// then set so that purge never repeats.
    /// </summary>
    private async Task PurgeOffLineTablesIfNeeded()
    {
        if (_preferencesService.Get("isFirstTimeLaunch", true))
        {
            _preferencesService.Set("isUserConfigurationRefreshed_2_6_0", true);
            _preferencesService.Set("isUserApplicationsRefreshed_2_7_3", true);
            return;
        }

        PurgeOptions options = new PurgeOptions
        {
            DiscardPendingOperations = true
        };

        if (!_preferencesService.Get("isUserApplicationsRefreshed_2_7_3", false))
        {
            if (_offlineUserApplications != null)
            {
                await _offlineUserApplications.PurgeItemsAsync(string.Empty, options);
            }

            _preferencesService.Set("isUserApplicationsRefreshed_2_7_3", true);
        }

        if (!_preferencesService.Get("isUserConfigurationRefreshed_2_6_0", false))
        {
            if (_offlineConfigurations != null)
            {
                await _offlineConfigurations.PurgeItemsAsync(string.Empty, options);
            }

            _preferencesService.Set("isUserConfigurationRefreshed_2_6_0", true);
        }
    }

    /// <summary>
    /// Mirrors the ready flag only; it does not look at online state or at whether table handles
    /// are set.
    /// </summary>
    public bool IsReadyForOperations() => _isInitialized ? true : false;

    public async Task PushAllTablesForCurrentUserAsync()
    {
        // Checks only the pending count, so it returns when no client exists or nothing is queued;
        // it does not check the ready flag or online state.
        if (GetPendingOperations() is null || GetPendingOperations() <= 0)
        {
            return;
        }

        try
        {
            await _semaphoreSlim.WaitAsync();
            // Pushes the queued operations of every table in one call while holding the shared
            // lock; push failures go to ConflictResolution and other errors are logged.
            await _dataSyncClient?.PushTablesAsync();
        }
        catch (PushFailedException pushException)
        {
            await ConflictResolution(pushException);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error pushing all tables.", nameof(PushAllTablesForCurrentUserAsync));
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }
}
