/*
 * Converts popup anchor points into absolute screen coordinates in device-independent units, using
 * the main display's size and density. Negative values count back from the right or bottom edge.
 * TransformCoordinates produces a PointF. MutateCoordinates then copies values from such a point
 * into a CustomizedPoint, but only for axes flagged as having had a zero value.
 */
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;
using Microsoft.Maui.Devices;
using PointF = System.Drawing.PointF;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities
{
    public static class PopupLocationUtilities
    {
        public static PointF TransformCoordinates(CustomizedPoint coordinates)
        {
            return new PointF
            {
                X = (float)TransformXCoordinate(coordinates.X),
                Y = (float)TransformYCoordinate(coordinates.Y),
            };
        }

        // If value of X is negative, subtracts it from display width to determine correct X coordinate.
        private static double TransformXCoordinate(double x)
        {
            // Dividing the pixel width by density gives device-independent width; at 1080 px and
            // density 2.5 that is 432, so x = -20 becomes 412.
            return x >= 0 ? x : (GetDisplayWidth() / GetDisplayDensity()) - Math.Abs(x);
        }

        // If value of Y is negative, subtracts it from display height to determine correct Y coordinate.
        private static double TransformYCoordinate(double y)
        {
            // At 2400 px height and density 3 the usable height is 800, so y = -50 becomes 750.
            return y >= 0 ? y : (GetDisplayHeight() / GetDisplayDensity()) - Math.Abs(y);
        }

        public static void MutateCoordinates(CustomizedPoint pointToModify, PointF point)
        {
            // Only flagged axes take the transformed value; the others keep their current
            // coordinate.
            pointToModify.X = pointToModify.IsXHadZeroValue ? point.X : pointToModify.X;
            pointToModify.Y = pointToModify.IsYHadZeroValue ? point.Y : pointToModify.Y;
        }

        private static double GetDisplayHeight()
        {
            return DeviceDisplay.Current.MainDisplayInfo.Height;
        }

        private static double GetDisplayWidth()
        {
            return DeviceDisplay.Current.MainDisplayInfo.Width;
        }

        private static double GetDisplayDensity()
        {
            return DeviceDisplay.Current.MainDisplayInfo.Density;
        }
    }
}
