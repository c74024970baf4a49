/*
 * Datasync row for table "acknowledgedpopups" that links a user id to a feature popup id and
 * carries the popup object alongside.
 */
using Microsoft.Datasync.Client;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("acknowledgedpopups")]
    public class DataSyncAcknowledgedPopupDto : DatasyncClientData
    {
        public string UserId { get; set; }

        public string FeaturePopupId { get; set; }
        public DataSyncFeaturePopupDto FeaturePopup { get; set; }
    }
}
