/*
 * Lists arrow directions; values step by 90 from Down at 0.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup
{
    public enum PopupArrowDirection
    {
        Down = 0,
        Left = 90,
        Up = 180,
        Right = 270
    }
}
