namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Base of the API's per-user table items: the item's id and the user it belongs to.
    /// </summary>
    public partial class UserDtoBase
    {
        public string? Id { get; set; }

        public string? UserId { get; set; }
    }
}
