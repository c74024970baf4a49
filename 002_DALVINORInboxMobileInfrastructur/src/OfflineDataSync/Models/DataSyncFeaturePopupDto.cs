/*
 * Datasync row for table "featurepopups" describing one guided popup: arrow and box positions as
 * PointF, title and body text, arrow direction, the page route, and its order by page and within
 * that page.
 */
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using Microsoft.Datasync.Client;
using System.Drawing;

namespace DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models
{
    [DataTable("featurepopups")]
    public class DataSyncFeaturePopupDto : DatasyncClientData
    {
        public PointF ArrowCoordinates { get; set; }

        public PointF PopupCoordinates { get; set; }

        public string TitleText { get; set; }

        public string BodyText { get; set; }

        public PopupArrowDirection ArrowDirection { get; set; }

        public string PageRoute { get; set; }

        public int PageOrder { get; set; }
        public int PopupOrderWithinPage { get; set; }
        /// <summary>
        /// Nullable and null by default, so "not yet known" can be told apart from false.
        /// </summary>
        public bool? IsActionExecutedSuccessfully { get; set; } = null;
        public string TargetElementSelector { get; set; }
    }
}
