/*
 * Maps the app's font-size setting to a MudBlazor component size; values outside Small, Medium and
 * Large fall back to Medium.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using Size = MudBlazor.Size;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities
{
    public static class ButtonSizeUtilities
    {
        public static Size GetCounterSizeByFontSize(ApplicationFontSizes fontSize)
        {
            return fontSize switch
            {
                ApplicationFontSizes.Small => Size.Small,
                ApplicationFontSizes.Medium => Size.Medium,
                ApplicationFontSizes.Large => Size.Large,
                _ => Size.Medium
            };
        }
    }
}
