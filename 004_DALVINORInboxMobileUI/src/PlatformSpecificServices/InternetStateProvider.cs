/*
 * Tracks whether the app can reach its backend by combining the OS connectivity state with a
 * health-check probe. GoOfflineAsync and InvalidateOnlineStateAsync both run their work through
 * the shared _semaphoreLocker. When the app is found unreachable, they set _isTryingReconnect and
 * start a background loop in TryReconnect. That loop probes /healthz until it succeeds, then
 * restores reachability, raises DeviceBecameOnline and broadcasts
 * InternetConnectivityChangedMessage. Each probe in IsAppReachable is serialized by a single-slot
 * semaphore.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Factories;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.ApplicationInsights;
using System.Net;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;

namespace DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;

public class InternetStateProvider : IInternetStateProvider
{
    private readonly HttpClient _httpClient;
    private const int INITIAL_THREADS_COUNT = 1;
    private const int MAX_THREADS_COUNT = 1;
    readonly SemaphoreLocker _semaphoreLocker = new();
    /// <summary>
    /// Set before the reconnect loop starts and cleared when the loop ends; while it is set,
    /// GoOfflineAsync returns at once and InvalidateOnlineStateAsync leaves the work to the loop.
    /// </summary>
    private bool _isTryingReconnect;
    private bool _isAppReachable;
    /// <summary>
    /// With an initial and maximum count of 1, only one health probe runs at a time; other callers
    /// wait in WaitAsync.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(INITIAL_THREADS_COUNT, MAX_THREADS_COUNT);
    private TelemetryClient _logger;

    public event Action DeviceBecameOnline;

    /// <summary>
    /// Both conditions must hold. Because _isAppReachable starts true, IsOnline follows the OS
    /// network state until a probe or GoOfflineAsync clears it.
    /// </summary>
    public bool IsOnline =>
        Connectivity.Current.NetworkAccess == NetworkAccess.Internet && _isAppReachable;

    public InternetStateProvider(
        TelemetryClient logger,
        IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _isAppReachable = true;
        _httpClient = httpClientFactory.CreateHttpClient();
        // A probe slower than 2 seconds throws TaskCanceledException, which IsAppReachable catches
        // and reports as unreachable.
        _httpClient.Timeout = TimeSpan.FromSeconds(2);
    }

    public async Task GoOfflineAsync(string method, string uri)
    {
        if (_isTryingReconnect)
        {
            return;
        }

        await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
        {
            try
            {
                // The switch to offline happens only from the online state, so repeated failures
                // while already offline do not start a second loop.
                if (IsOnline)
                {
                    _logger.TrackEvent($"Go to Offline, method: {method}, originalUrl: {uri}");
                    _isAppReachable = false;
                    _isTryingReconnect = true;
                    await TryReconnect();
                }
            }
            catch (System.Exception ex)
            {
                _logger?.TrackException(ex);
            }
        });

    }
    // this method should send async request to implement internal algorithm 
    private async Task<bool> IsAppReachable()
    {
        try
        {
            CancellationTokenSource source = new();
            CancellationToken ct = source.Token;
            await _semaphore.WaitAsync();
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                return false;
            }

            HttpResponseMessage response = await _httpClient.GetAsync(ApiConfiguration.BASE_URL + "/healthz", ct);
            var responseString = await response.Content.ReadAsStringAsync();
            // Reachable means a success status and a body exactly equal to "Healthy"; for example,
            // a 200 response with any other body counts as unreachable.
            return response.IsSuccessStatusCode && responseString == "Healthy";
        }
        catch (TaskCanceledException te)
        {
            _logger.TrackException(te);
            return false;
        }
        catch (Exception ex)
        {
            _logger.TrackException(ex);
            return false;
        }
        finally
        {
            // Release runs in finally, so the early return on missing OS internet and any caught
            // exception still free the slot for the next probe.
            _semaphore.Release();
        }
    }

    private async Task TryReconnect()
    {
        // The loop is fire-and-forget, so callers awaiting TryReconnect resume immediately. The
        // first message is sent after _isAppReachable was cleared, so it carries IsOnline false.
        _ = Task.Run(async () =>
         {
             WeakReferenceMessenger.Default.Send(new InternetConnectivityChangedMessage(IsOnline));
             bool shouldRetry = true;
             while (shouldRetry)
             {
                 var isAppReachable = await IsAppReachable();
                 shouldRetry = !isAppReachable;
                 if (shouldRetry)
                 {
                     // A failed probe waits 15 seconds before the next one. For example, failures
                     // at 0, 15 and 30 seconds followed by success near 45 seconds end the loop,
                     // plus up to 2 seconds of timeout per probe.
                     await Task.Delay(15_000);
                 }
                 else
                 {
                     // Reachability is restored before the event and the message, so handlers read
                     // IsOnline as true as long as the OS still reports internet.
                     _isAppReachable = isAppReachable;
                     DeviceBecameOnline?.Invoke();
                     _ = Task.Run(() =>
                     {
                         WeakReferenceMessenger.Default.Send(new InternetConnectivityChangedMessage(IsOnline)); ;
                     });
                     _logger.TrackEvent("Go to Online");
                 }
             }
             _isTryingReconnect = false;
         });
    }

    public async Task InvalidateOnlineStateAsync()
    {
        await Task.Run(async () =>
         {
             await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
             {
                 try
                 {
                     // The probe result is stored every time, so a successful probe here restores
                     // the online state directly without the reconnect loop.
                     _isAppReachable = await IsAppReachable();
                     // if reconnecting is already running and App is offline - do nothing.
                     // Reconnect loop will do all work 
                     if (_isTryingReconnect && !IsOnline)
                     {
                         return;
                     }

                     if (!IsOnline)
                     {
                         _logger.TrackEvent("Go to Offline, in InvalidateOnlineStateAsync");
                         _isTryingReconnect = true;
                         await TryReconnect();
                     }
                 }
                 catch (Exception ex)
                 {
                     _logger.TrackEvent("InvalidateOnlineStateAsync --- Exeption ---- " + ex.StackTrace);
                 }
             });
         });
    }
}
