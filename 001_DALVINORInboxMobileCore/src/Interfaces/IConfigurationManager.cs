namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service which working with environment variables and current environment.
    /// </summary>
    public interface IConfigurationManager
    {
        /// <summary>
        /// Service allows to set selected environment urls to the needed services.
        /// </summary>
        IServerConfiguration ServerContext { get; }

        /// <summary>
        /// Read-only; tells whether the app runs as a beta build.
        /// </summary>
        bool IsBeta { get; }

        /// <summary>
        /// Clears all previous environment variables and sets city specific environment variables.
        /// </summary>
        void InitializeEnvironmentVariables();

        /// <summary>
        /// Sets default environment variables instead of city-specific ones.
        /// </summary>
        void InitializeDefaultEnvironmentVariables();
    }
}
