using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered to close the navigation side menu if it is open.
    /// </summary>
    public class CloseNavSideMenuMessage : IWeakReferenceMessage
    {
        /// <summary>
        /// Defaults to true, so a plain instance requests closing.
        /// </summary>
        public bool CloseNavSideMenu { get; set; } = true;
    }
}
