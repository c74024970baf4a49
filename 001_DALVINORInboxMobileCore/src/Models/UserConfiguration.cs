using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class UserConfiguration
    {
        public bool IsDark { get; set; }

        public string UserId { get; set; }

        public ApplicationTheme Theme { get; set; }
        public ApplicationFontSizes FontSize { get; set; } = ApplicationFontSizes.Medium;
        public bool LoggedInFromSentinel { get; set; }
        public bool LoggedInFromDalvinorMobile { get; set; }
        public bool LoggedInFromCommuteInfo { get; set; }

        public bool IsAutoThemeEnabled { get; set; }
        public PushNotificationType PushNotificationSettings { get; set; } = PushNotificationType.All;

        public void UpdateThemeProperties(UserConfiguration userConfiguration)
        {
            // Equals here is reference equality, so only passing this same instance skips the
            // copy. Only the theme, dark mode, whether the theme follows the device, and font size
            // are copied.
            if (!Equals(userConfiguration))
            {
                Theme = userConfiguration.Theme;
                IsDark = userConfiguration.IsDark;
                IsAutoThemeEnabled = userConfiguration.IsAutoThemeEnabled;
                FontSize = userConfiguration.FontSize;
            }
        }
    }
}
