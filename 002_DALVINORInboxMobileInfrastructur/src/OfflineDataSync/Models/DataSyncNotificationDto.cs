/*
 * Datasync row for table "notifications". The filtering service builds predicates over Priority,
 * WhenReceived, IsRead, IsFlagged and NotificationCategoryId, and the selection service keys on
 * the inherited Id.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using Microsoft.Datasync.Client;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("notifications")]
    public class DataSyncNotificationDto : DatasyncClientData
    {
        public string UserId { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public NotificationsPriorityType Priority { get; set; }

        /// <summary>
        /// Date filters compare this value directly with bounds taken from the local DateTime.Now.
        /// </summary>
        public DateTime WhenReceived { get; set; }

        public bool IsRead { get; set; }
        public bool IsFlagged { get; set; }
        public string NotificationCategoryId { get; set; }
        public string NotificationSubCategoryId { get; set; }
    }
}
