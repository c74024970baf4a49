namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// One of the user's applications, as the applications table sends it.
    /// </summary>
    public partial class UserApplicationDto : UserDtoBase
    {
    }
}
