/*
 * Fetches incidents asynchronously as a list of IncidentDtoBase from the ServiceMonitor models.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;

namespace DALVINOR.Inbox.Mobile.Infrastructure.Incidents;

public interface IIncidentsService
{
    Task<List<IncidentDtoBase>> GetIncidentsAsync();
}
