/*
 * Gives a popup width equal to the display width less a 15-unit margin on each side; for example,
 * 360 gives 330.
 */
namespace DALVINOR.Inbox.Mobile.UI.Helpers
{
    public static class PopupsHelper
    {
        private const double POPUP_MARGIN = 15;

        public static double GetAppStatusIndicatorPopuupWidth()
        {
            var width = DeviceDisplayHelper.GetDeviceDisplayWidthInPixels() - (POPUP_MARGIN * 2);
            return width;
        }
    }
}
