/*
 * Carries one connectivity flag, set only through the constructor because the property has no
 * setter, so a sent message can't be altered.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message occurs when the connectivity changes.
    /// </summary>
    public class InternetConnectivityChangedMessage : IWeakReferenceMessage
    {
        public bool IsInternetAvailable { get; }

        public InternetConnectivityChangedMessage(bool isInternetAvailable)
        {
            IsInternetAvailable = isInternetAvailable;
        }
    }
}
