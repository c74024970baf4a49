/*
 * Datasync row for table "subscriptions" recording one user's subscription to a notification
 * subcategory, with priority, active flag and sound; data annotations mark required fields and
 * limit the subcategory id to 100 characters.
 */
using Microsoft.Datasync.Client;
using System.ComponentModel.DataAnnotations;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("subscriptions")]
    public class DataSyncUserSubscriptionDto : DatasyncClientData
    {
        [Required]
        public bool IsHighPriority { get; set; }

        [Required]
        [MaxLength(100)]
        public string NotificationSubCategoryId { get; set; }

        [Required]
        public bool IsActive { get; set; }

        [Required]
        public string Sound { get; set; }
        public string UserId { get; set; }
    }
}
