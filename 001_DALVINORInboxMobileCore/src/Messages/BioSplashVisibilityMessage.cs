using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered to show data from biometric authentication library.
    /// </summary>
    public class BioSplashVisibilityMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// Defaults to false, so a message sent without setting it hides the data.
        /// </summary>
        public bool IsDataVisible { get; set; } = false;
    }
}
