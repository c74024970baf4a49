/*
 * Datasync row for table "subcategories" that ties a named subcategory to its parent category id,
 * with a visibility flag and sort position.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("subcategories")]
    public class DataSyncNotificationSubCategoryDto : DatasyncClientData
    {
        public string Name { get; set; }
        public string NotificationCategoryId { get; set; }
        public bool IsVisible { get; set; }      
        public int SubCategoryOrderBy { get; set; } 
    }
}
