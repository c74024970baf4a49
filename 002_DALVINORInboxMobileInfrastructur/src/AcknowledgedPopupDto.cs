namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// A feature popup the user has acknowledged, as the acknowledgedpopups table sends it.
    /// </summary>
    public partial class AcknowledgedPopupDto : UserDtoBase
    {
    }
}
