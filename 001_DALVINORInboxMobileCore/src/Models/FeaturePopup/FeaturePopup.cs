/*
 * Describes one feature popup: the positions of its arrow and popup, its title and body text, the
 * selector of its target element, its arrow direction and its button type. PageRoute, PageOrder
 * and PopupOrderWithinPage place it in sequence across pages and within a page.
 */
using System.Drawing;

namespace DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup
{
    public class FeaturePopup
    {
        public string Id { get; set; }
        public PointF ArrowCoordinates { get; set; }
        public PointF PopupCoordinates { get; set; }
        public string TitleText { get; set; }
        public string BodyText { get; set; }
        public string PageRoute { get; set; }
        public int PageOrder { get; set; }
        public int PopupOrderWithinPage { get; set; }
        public PopupArrowDirection ArrowDirection { get; set; }
        public FeaturePopupButtonType ButtonType { get; set; }
        public string TargetElementSelector { get; set; }
    }
}
