/*
 * Contract for a service that tracks online state, the current status indicator and incidents for
 * the main layout view model, and exposes a StatusChanged event for listeners.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Incidents;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;

public interface IStatusIndicatorServive 
{
    public MainLayoutViewModel MainViewModel { get; set; }
    public bool IsOnline { get; set; }
    public StatusIndicatorType Status { get; set; }
    public List<IncidentDtoBase> Incidents { get; set; }
    public IncidentDtoBase IncidentForDisplay { get; set; }
    /// <summary>
    /// Static member of the interface, so its value is shared across the program rather than held
    /// by each implementing instance.
    /// </summary>
    public static bool IsAppOnActiveState { get; set; }

    public event Action StatusChanged;
    public void GetCurrentAppStatus();
    public void InitFetchStatusRunner(IIncidentsService incedentService);
    public Task InitializeIncidentsAsync();
}
