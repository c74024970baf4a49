/*
 * Converts the main display's physical width and height into device-independent units by dividing
 * by the display density; for example, 1080 pixels at density 3 gives 360.
 */
using Microsoft.Maui.Devices;

namespace DALVINOR.Inbox.Mobile.UI.Helpers
{
    public static class DeviceDisplayHelper
    {
        public static double GetDeviceDisplayWidthInPixels()
        {
            var width = DeviceDisplay.Current.MainDisplayInfo.Width;
            var density = DeviceDisplay.Current.MainDisplayInfo.Density;

            // The value is read on each call, so it follows rotation and display changes.
            return width / density;
        }

        public static double GetDeviceDisplayHeightInPixels()
        {
            var height = DeviceDisplay.Current.MainDisplayInfo.Height;
            var density = DeviceDisplay.Current.MainDisplayInfo.Density;

            return height / density;
        }
    }
}
