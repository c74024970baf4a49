/*
 * Fetches service incidents while the device is online, orders them and republishes them as the
 * observable Incidents collection that the feedback page binds to. InitializeAsync does the
 * loading, and the generated refresh command runs it again with IsRefreshing raised around the
 * call. The base class supplies navigation, sync, preferences, lifecycle and logging, while the
 * incidents service and internet state provider are kept here for loading. Each incident row is
 * built as an IncidentViewModel, which works out its own badge appearance.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Incidents;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Mopups.Pages;
using Mopups.Services;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class FeedbackViewModel : ViewModelBase
    {
        private readonly IIncidentsService _incidentsService;
        private readonly IInternetStateProvider _internetState;

        public IPopupWrapper PopupWrapper { get; set; }

        [ObservableProperty]
        private ObservableCollection<IncidentViewModel> _incidents = new ObservableCollection<IncidentViewModel>();

        /// <summary>
        /// Computed from the collection rather than stored, so no change notification fires by
        /// itself; InitializeAsync raises it after rebuilding the list.
        /// </summary>
        public bool IsIncidentsVisible
        {
            get => Incidents.Any();
        }

        [ObservableProperty]
        private bool _isRefreshing;

        [ObservableProperty]
        private bool _isLoading;

        [ObservableProperty]
        private bool _isEmptyStateVisible;

        public ThemeViewModel ThemeViewModel => ThemeViewModel.Default;

        public FeedbackViewModel(IMainPageNavigationWrapper mainPageNavigation,
            IDataSyncClient dataSyncClient,
            IPreferencesService preferencesService,
            IApplicationLifeCycleState applicationLifeCycleState,
            ILogger logger,
            IIncidentsService incidentsService,
            IInternetStateProvider internetState,
            IUserConfigurationService userConfigurationService) :
        base(mainPageNavigation, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService)
        {
            _incidentsService = incidentsService;
            _internetState = internetState;
        }

        /// <summary>
        /// Reads the current connectivity state on demand without triggering a fetch.
        /// </summary>
        public bool isOnline()
        {
            return _internetState.IsOnline;
        }

        /// <summary>
        /// Errors are logged and not rethrown, so callers never see a failure. When offline, or
        /// when the service returns null, the existing Incidents are kept and the empty state stays
        /// hidden.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsEmptyStateVisible = false;
            try
            {
                if (_internetState.IsOnline)
                {
                    List<IncidentDtoBase> dtos = await _incidentsService.GetIncidentsAsync();
                    if (dtos != null)
                    {
                        // Order by severity and then by priority
                        var sortedDtos = dtos.OrderByDescending(s => s.Severity).ThenBy(p => p.Priority);

                        // The list is cleared only after a non-null result arrives, so a failed or
                        // null fetch leaves the previously shown incidents in place.
                        Incidents.Clear();
                        foreach (var incidentDto in sortedDtos.Select(x => new IncidentViewModel(x.Name, x.Message, x.Severity, x.Priority, x.WhenOpened)))
                        {
                            Incidents.Add(incidentDto);
                        }

                        // Without this notification, bindings to IsIncidentsVisible would keep the
                        // value computed before the list changed.
                        OnPropertyChanged(nameof(IsIncidentsVisible));

                        // The empty state is shown only after a successful fetch that returned no
                        // incidents.
                        IsEmptyStateVisible = !Incidents.Any();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error when initializing Feedback ViewModel", nameof(InitializeAsync));
            }
        }

        /// <summary>
        /// The toolkit generates a RefreshDataCommand from this method for the view to bind to.
        /// </summary>
        [RelayCommand]
        private async Task RefreshData()
        {
            try
            {
                IsRefreshing = true;
                await InitializeAsync();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while refreshing data in Feedback ViewModel", nameof(RefreshData));
            }
            finally
            {
                // Resetting in finally stops the refresh indicator even if loading throws.
                IsRefreshing = false;
            }
        }
    }
}
