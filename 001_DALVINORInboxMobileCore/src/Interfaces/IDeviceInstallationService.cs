using DALVINOR.Inbox.Mobile.Core.Models;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service allows to get both devce token and device push notification permission.
    /// </summary>
    public interface IDeviceInstallationService
    {
        /// <summary>
        /// Method allows to get and set device token.
        /// </summary>
        string Token { get; set; }
        
        /// <summary>
        /// Method allows to get and set device push notification permission.
        /// </summary>
        bool IsPushNotificationAllowed { get; set; } 

        /// <summary>
        /// Indicates whether device notifications are supported.
        /// </summary>
        bool IsNotificationsSupported { get; }      

        /// <summary>
        /// Method allows to get the device identifier.
        /// </summary>
        string GetDeviceId();

        /// <summary>
        /// Method allows to get device installation model.
        /// </summary>
        DeviceInstallation GetDeviceInstallation();
    }
}
