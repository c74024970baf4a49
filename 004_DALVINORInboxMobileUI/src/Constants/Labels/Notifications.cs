/*
 * Builds notification prompt texts whose noun and pronoun follow the count. Any count of 1 or
 * less, including 0, takes "notification" and "it"; anything larger takes "notifications" and
 * "them".
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants.Labels
{
    public static class Notifications
    {
        public const string PREVIEW = "Review";
        public const string NEW_IMPORTANT_NOTIFICATIONS_TITLE = "New important notifications";
        public const string DELETE_CONFIRM_ACTION = "Delete";

        private static string NotificationsOrNotification(long amountNotificationsForDelete)
        {
            return amountNotificationsForDelete <= 1 ? "notification" : "notifications";
        }
        private static string ThemOrIt(long amountNotificationsForDelete)
        {
            return amountNotificationsForDelete <= 1 ? "it" : "them";
        }

        /// <summary>
        /// For example, 3 gives "You have 3 new important notifications. Press review button to see
        /// them", while 1 gives the singular noun and "it".
        /// </summary>
        public static string FormatImportantNotificationsExistMessage(long numberOfImportantNotifications)
        {
            return $"You have {numberOfImportantNotifications} new important {NotificationsOrNotification(numberOfImportantNotifications)}. Press review button to see {ThemOrIt(numberOfImportantNotifications)}";
        }
        /// <summary>
        /// For example, 2 yields "Delete 2 notifications" and 0 yields "Delete 0 notification".
        /// </summary>
        public static string DeleteConfirmationTitle(long amountNotificationsForDelete)
        {
            return $"Delete {amountNotificationsForDelete} {NotificationsOrNotification(amountNotificationsForDelete)}";
        }
        public static string DeleteConfirmationDescription(long amountNotificationsForDelete)
        {
            return $"Are you sure you want to delete {amountNotificationsForDelete} {NotificationsOrNotification(amountNotificationsForDelete)}? You won’t be able to bring {ThemOrIt(amountNotificationsForDelete)} back. ";
        }
    }
}
