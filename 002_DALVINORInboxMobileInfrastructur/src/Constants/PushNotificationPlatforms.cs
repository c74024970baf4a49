/*
 * Platform name strings for Android and Apple push notification registration.
 */
namespace DALVINOR.Inbox.Mobile.Infrastructure.Constants;
public static class PushNotificationPlatforms
{
    public const string ANDROID_NOTIFICATION_PLATFORM = "fcmv1";
    public const string APPLE_NOTIFICATION_PLATFORM = "apns";
}
