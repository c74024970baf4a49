/*
 * Datasync row for table "categories" holding a notification category's name, sort position, and
 * icon and colour values stored as plain strings.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("categories")]
    public class DataSyncNotificationCategoryDto : DatasyncClientData
    {
        public string Name { get; set; }
        public int CategoryOrderBy { get; set; }
        public string CategoryIcon { get; set; }
        public string CategoryBackgroundColor { get; set; }
        public string CategoryTextColor { get; set; }
    }
}
