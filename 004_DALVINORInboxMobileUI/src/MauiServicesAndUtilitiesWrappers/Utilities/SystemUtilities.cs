/*
 * Small device-feedback helpers: a 0.3-second vibration, and a 300 ms pulse that fades an element
 * to half opacity and back.
 */
using Microsoft.Maui.Devices;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities
{
    public class SystemUtilities
    {
        public static void Vibrate()
        {
            var duration = TimeSpan.FromSeconds(0.3);
            Vibration.Default.Vibrate(duration);
        }

        public static async Task AnimateAsync(VisualElement visualElement)
        {
            // The second fade waits for the first, so the element ends at full opacity once both
            // complete.
            await visualElement.FadeTo(0.5, 150);
            await visualElement.FadeTo(1, 150);
        }
    }
}
