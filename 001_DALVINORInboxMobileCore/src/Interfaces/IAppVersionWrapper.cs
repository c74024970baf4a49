namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Exposes properties and methods which let us take device version.
    /// </summary>
    public interface IAppVersionWrapper
    {
        /// <summary>
        /// Gets the current application version.
        /// </summary>
        string GetCurrentAppVersion();

    }
}
