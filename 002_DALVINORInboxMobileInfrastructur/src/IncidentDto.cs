namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// An incident with the current user's acknowledgement.
    /// </summary>
    public partial class IncidentDto : IncidentDtoBase
    {
        public bool IsAcknowledged { get; set; }
    }
}
