using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// The incidents relevant to the current user, as the service monitor API sends them.
    /// </summary>
    public partial class IncidentDtoBaseIncidentsSummary
    {
        public ICollection<IncidentDtoBase>? ActiveIncidents { get; set; }
    }
}
