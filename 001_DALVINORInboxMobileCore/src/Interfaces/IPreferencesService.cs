using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using DALVINOR.Inbox.Mobile.Core.Models;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service allows to work with device preferences properties.
    /// </summary>
    public interface IPreferencesService
    {
        /// <summary>
        /// Method allows to get data from the preferences by specific key.
        /// </summary>
        T GetFromDefault<T>(string key, T defaultValue);

        /// <summary>
        /// Method allows to set data in the preferences by specific key.
        /// </summary>
        void SetToDefault<T>(string key, T value);

        /// <summary>
        /// Method allows to remove a value from the preferences by specified key.
        /// </summary>
        void RemoveByKey(string key);

        /// <summary>
        /// Method allows to set a int value in the preferences by specific key.
        /// </summary>
        void Set(string key, int value);

        /// <summary>
        /// Method allows to set a bool value in the preferences by specific key.
        /// </summary>
        void Set(string key, bool value);

        /// <summary>
        /// Method allows to get a string value from the preferences by specific key.
        /// </summary>
        string Get(string key, string defaultValue);

        /// <summary>
        /// Method allows to get a bool value from the preferences by specific key.
        /// </summary>
        bool Get(string key, bool defaultValue);

        /// <summary>
        /// Method allows to clear all SharedPreferences.
        /// </summary>
        void ClearFromDefault();

        /// <summary>
        /// Method allows to get Application Insights settings from Preferences.
        /// </summary>
        T GetFromPreferencesAppInsightsSettings<T>();

        /// <summary>
        /// Returns a bool value indicating whether use Biometric or not
        /// </summary>
        public bool IsBiometryEnabled { get; }

        /// <summary>
        /// Returns a bool value indicating whether use PIN code or not
        /// </summary>
        public bool IsPinCodeEnabled { get; }

        /// <summary>
        /// Returns a bool value indicating whether use User already logged in
        /// </summary>
        public bool IsLoggedIn { get; }

        /// <summary>
        /// Returns a string value containing the EmployeeID
        /// </summary>
        public string LoggedInUserId { get; }

        /// <summary>
        /// Returns a bool value indicating whether User has a SABRE Account
        /// </summary>
        public bool HasSABREAccount  { get; }

        /// <summary>
        /// Returns a bool value indicating whether User has a Reserve Account
        /// </summary>
        public bool HasRESAccount  { get; }
    }
}
