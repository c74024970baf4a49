using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Incidents;

/// <summary>
/// The current user's active incidents from the service monitor; its client gives none while
/// offline or signed out.
/// </summary>
public class IncidentsService : IIncidentsService
{
    private readonly IInboxServiceMonitorApiClientService _serviceMonitorApiClientService;

    public IncidentsService(IInboxServiceMonitorApiClientService serviceMonitorApiClientService)
    {
        _serviceMonitorApiClientService = serviceMonitorApiClientService;
    }

    public async Task<List<IncidentDtoBase>> GetIncidentsAsync()
    {
        var summary = await _serviceMonitorApiClientService.CurrentUserAsync(ApiConfiguration.API_VERSION);
        return summary?.ActiveIncidents?.ToList() ?? new List<IncidentDtoBase>();
    }
}
