using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
	/// <summary>
	/// Message is triggered when the app site version compatibility verification is completed.
	/// </summary>
	public class AppVersionCompatabilityVerificationCompletedMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// It is set once in the constructor; false means the current app version is not supported.
        /// </summary>
        public bool IsCurrentAppVersionSupported { get; }
        public AppVersionCompatabilityVerificationCompletedMessage(bool isCurrentAppVersionSupported)
        {
            IsCurrentAppVersionSupported = isCurrentAppVersionSupported;
        }
    }
}
