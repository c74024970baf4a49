using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// The incidents relevant to the current user, as the Inbox API sends them.
    /// </summary>
    public partial class IncidentDtoIncidentsSummary
    {
        public ICollection<IncidentDto>? ActiveIncidents { get; set; }
    }
}
