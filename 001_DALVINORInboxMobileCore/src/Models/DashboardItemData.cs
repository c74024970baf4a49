namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class DashboardItemData
    {
        /// <summary>
        /// Gets or sets the Title of the item
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the IconUrl of the item
        /// </summary>
        public string IconSource { get; set; }

        /// <summary>
        /// Gets or sets the route of the item.
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// Gets or sets the order (position) of the item.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets whether the notification badge of the item is visible.
        /// </summary>
        public bool IsNotificationBadgeVisible { get; set; }

        /// <summary>
        /// Gets or sets the unread count of the item.
        /// </summary>
        public long UnreadCount { get; set; }

        /// <summary>
        /// Gets or sets whether the item is in beta testing.
        /// </summary>
        public bool IsInBetaTesting { get; set; }
    }

    /// <summary>
    /// DashboardItemData with light and dark icon sources
    /// </summary>
    public class DashboardItemData2 : DashboardItemData
    {
        /// <summary>
        /// Gets or sets the IconUrl of the light version of item
        /// </summary>
        public string? LightIconSource { get; set; } = string.Empty;


        /// <summary>
        /// Gets or sets the IconUrl of the dark version of item
        /// </summary>
        public string? DarkIconSource { get; set; } = string.Empty;
    }
}
