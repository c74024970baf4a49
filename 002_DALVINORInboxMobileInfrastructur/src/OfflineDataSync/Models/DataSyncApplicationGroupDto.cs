/*
 * Datasync row for table "applicationgroups" holding only a name, which defaults to empty rather
 * than null.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("applicationgroups")]
    public class DataSyncApplicationGroupDto : DatasyncClientData
    {
        public string Name { get; set; } = string.Empty;
    }
}
