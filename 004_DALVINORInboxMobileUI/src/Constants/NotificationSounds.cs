/*
 * Supplies the fixed, ordered list of sound names offered on the notification sound page, where
 * "off" stands for no sound.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public static class NotificationSounds
    {
        public static List<string> GetNotificationSounds()
        {
            return new List<string>
            {

                "Cash_Register",
                "clairvoyance",
                "pop",
                "ring",
                "tick",
                 "off",

        };
        }
    }
}
