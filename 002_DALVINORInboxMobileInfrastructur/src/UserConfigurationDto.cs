namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// The user's configuration, as the configurations table sends it.
    /// </summary>
    public partial class UserConfigurationDto : UserDtoBase
    {
    }
}
