namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    /// <summary>
    /// Specifies to which manage notification page we need to navigate.
    /// </summary>
    public enum ManageNotificationPageType
    {
        /// <summary>
        /// None is 0, the default when no page is chosen.
        /// </summary>
        None,
        ManageCategories,
        ManagePriorities
    }
}
