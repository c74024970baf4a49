using System;
namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Get actual session id.
    /// </summary>
    public interface ISessionInfoProvider
    {
        /// <summary>
        /// Returns the current session id. 
        /// </summary>
        String GetSessionId();
        /// <summary>
        /// Generate a new session id.
        /// </summary>
        void StartNewSession();
    }
}
