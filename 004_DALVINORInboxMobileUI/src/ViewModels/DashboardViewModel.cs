/*
 * Backs the dashboard screen. Construction subscribes to connectivity-changed messages on the
 * shared weak-reference messenger and seeds IsInternetAvailable from the current online state;
 * each later change updates it and is relayed as a StateHasChangedMessage. The Papyrus service is
 * started at most once, with a callback that checks the locally stored application list. Disposing
 * removes the connectivity subscription.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using System;
using System.Linq;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.UserApplications;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Messages;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public class DashboardViewModel : ViewModelBase, IDisposable
{
    private readonly IInternetStateProvider _internetState;
    private readonly IPreferencesService _preferencesService;
    private readonly IPapyrusService _papyrusService;
    private readonly IUserApplicationsService _userApplicationsService;
    private readonly ILogger _logger;
    public bool IsInternetAvailable { get; set; } = true;
    private bool _disposed;

    public DashboardViewModel(
        IMainPageNavigationWrapper mainPageNavigationWrapper,
        IPreferencesService preferencesService,
        IPapyrusService papyrusService,
        IUserApplicationsService userApplicationsService,
        IDataSyncClient dataSyncClient,
        IInternetStateProvider internetState,
        IApplicationLifeCycleState applicationLifeCycleState,
        ILogger logger,
        IUserConfigurationService userConfigurationService) : base(
        mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger,
        userConfigurationService)
    {
        _internetState = internetState;
        _preferencesService = preferencesService;
        _papyrusService = papyrusService;
        _userApplicationsService = userApplicationsService;
        _logger = logger;
        Initialize();
    }

    private void Initialize()
    {
        // Subscribing before reading IsOnline means a change that happens after this read still
        // reaches the handler.
        SubscribeToInternetConnectivityChanges();
        IsInternetAvailable = _internetState.IsOnline;
    }

    public async Task InitializePapyrus()
    {
        // Skips a repeat start. The lambda lets the service run the enabled check itself instead
        // of receiving a precomputed result.
        if (_papyrusService.IsInitialized) return;
        await _papyrusService.InitializeServiceAsync(async () => { return await IsApplicationEnabled("Papyrus"); });
    }

    /// <summary>
    /// Runs synchronously despite its name: it only sends a message, and the actual refresh is left
    /// to whoever handles RefreshOfflineNotificationsMessage.
    /// </summary>
    public void RefreshUnreadNotificationsAsync()
    {
        WeakReferenceMessenger.Default.Send(new RefreshOfflineNotificationsMessage());
    }
    private void SubscribeToInternetConnectivityChanges()
    {
        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type, so this guard keeps repeated calls harmless.
        if (WeakReferenceMessenger.Default.IsRegistered<InternetConnectivityChangedMessage>(this)) return;
        WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, (r, connectivity) =>
        {
            // IsInternetAvailable is a plain auto-property that raises no change notification, so
            // the view is told to re-render through the broadcast message.
            IsInternetAvailable = connectivity.IsInternetAvailable;
            WeakReferenceMessenger.Default.Send(new StateHasChangedMessage());
        });
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
	{
		// The _disposed flag makes repeated Dispose calls no-ops.
		if (!_disposed)
		{
		    if (disposing)
		    {
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
		    }

		    _disposed = true;
		}
	}

    protected async Task<bool> IsApplicationEnabled(string applicationName)
    {
        // Names are compared ignoring case under the current culture, so a stored "papyrus"
        // matches "Papyrus". An empty store yields false.
        return (await _userApplicationsService.GetApplicationsFromLocalStoreAsync()).FirstOrDefault(x =>
            string.Equals(x.Name, applicationName, StringComparison.CurrentCultureIgnoreCase)) != null;
    }
}
