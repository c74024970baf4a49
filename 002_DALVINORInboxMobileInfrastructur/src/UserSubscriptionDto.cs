namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// One of the user's notification subscriptions, as the subscriptions table sends it.
    /// </summary>
    public partial class UserSubscriptionDto : UserDtoBase
    {
    }
}
