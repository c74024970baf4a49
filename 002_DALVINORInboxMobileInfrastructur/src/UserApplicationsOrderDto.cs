namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// The user's custom order of an application, as the applicationsorder table sends it.
    /// </summary>
    public partial class UserApplicationsOrderDto : UserDtoBase
    {
    }
}
