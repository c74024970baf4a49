/*
 * Datasync row for table "applicationsorder" holding one user's custom position, custom group and
 * hidden flag for an application, referenced by its integer ApplicationId.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("applicationsorder")]
    public class DataSyncUserApplicationsOrderDto : DatasyncClientData
    {
        public string UserId { get; set; }

        public int ApplicationId { get; set; }

        public int CustomApplicationOrder { get; set; }

        public int CustomApplicationGroupId { get; set; }

        public bool IsHidden { get; set; }
    }
}
