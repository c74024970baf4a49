/*
 * Keeps a session id in the default preferences under the key sessionId.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Core.Services
{
    public class SessionInfoProvider : ISessionInfoProvider
    {
        private readonly IPreferencesService _preferences;

        public SessionInfoProvider(IPreferencesService preferences)
        {
            _preferences = preferences;
        }

        /// <summary>
        /// Returns an empty string until StartNewSession has run at least once.
        /// </summary>
        public string GetSessionId()
        {
            return _preferences.GetFromDefault<string>("sessionId", "");
        }

        /// <summary>
        /// Each call replaces the stored id with a fresh GUID string of 36 characters, hyphens
        /// included.
        /// </summary>
        public void StartNewSession()
        {
            var sessionId = Guid.NewGuid();
            _preferences.SetToDefault("sessionId", sessionId.ToString());
        }
    }
}
