/*
 * Names the notification sounds and hands out the ordered list of selectable sound identifiers.
 * The list is created on the first GetNotificationSounds call and reused from then on.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public class NotificationSounds
    {
        /// <summary>
        /// The On/Off display names and the two icon names are not part of the selectable list,
        /// which holds only the sound identifiers below.
        /// </summary>
        public const string SOUND_ON_NAME = "On";
        public const string SOUND_OFF_NAME = "Off";

        public const string SOUND_ICON = "sound";
        public const string SOUND_OFF_ICON = "sound_off";

        public const string OFF = "off";
        public const string ALARM_POLICE_FIRE = "alarm-police-fire";
        public const string BRIGHT_NOTIFICATION = "bright-notifications";
        public const string CASH_REGISTER_PURCHASE = "cash-register-purchase";
        public const string CHOIR_NOTIFICATION = "choir-notification";
        public const string CLICK = "click";
        public const string F_106_FLY_BY = "f-106-fly-by";
        public const string HARP_MOTIF = "harp-motif";
        public const string LIVECHAT = "livechat";
        public const string MESSAGE_NOTIFICATION = "message-notification";
        public const string NEW_MESSAGE = "new-message";
        public const string NEW_NOTIFICATION = "new-notification";
        public const string NOTIFICATION = "notification";
        public const string SOFT_TONE = "soft-tone";
        public const string TRITONE_CHIME = "tritone-chime";
        public const string WRONG_ANSWER = "wrong-answer";

        private static List<string> _notificationSounds;

        /// <summary>
        /// Builds the list only once: "off" first, then the fifteen sound identifiers in
        /// alphabetical order, sixteen entries in all.
        /// </summary>
        private static void InitNotificationSoundsIfNeeded()
        {

            if (_notificationSounds != null)
            {
                return;
            }

            _notificationSounds = new List<string>() {
                OFF,
                ALARM_POLICE_FIRE,
                BRIGHT_NOTIFICATION,
                CASH_REGISTER_PURCHASE,
                CHOIR_NOTIFICATION,
                CLICK,
                F_106_FLY_BY,
                HARP_MOTIF,
                LIVECHAT,
                MESSAGE_NOTIFICATION,
                NEW_MESSAGE,
                NEW_NOTIFICATION,
                NOTIFICATION,
                SOFT_TONE,
                TRITONE_CHIME,
                WRONG_ANSWER
            };
        }
        /// <summary>
        /// Returns the same List instance on every call, so any change a caller makes to it is seen
        /// by all later callers.
        /// </summary>
        public static List<string> GetNotificationSounds()
        {
            InitNotificationSoundsIfNeeded();

            return _notificationSounds;
        }
    }
}
