using System.Collections.Generic;
using DALVINOR.Inbox.Mobile.Core.Models;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service allows to work with the current environment.
    /// </summary>
    public interface IServerConfiguration
    {
        /// <summary>
        /// Returns current environment model.
        /// </summary>
        EnvironmentConfiguration Current { get; }

        /// <summary>
        /// Gets all available environment variable.
        /// </summary>
        List<EnvironmentConfiguration> GetAllAvailableEnvironments();

        /// <summary>
        /// Sets the specified environment to the current and sets all services.
        /// </summary>
        /// <param name="servers">Server environment model.</param>
        void SetCurrentEnv(EnvironmentConfiguration servers);

        /// <summary>
        /// Method allows to set services by environment parameter.
        /// </summary>
        void SetCurrentServices(EnvironmentConfiguration environment);

        /// <summary>
        /// Method allows to set services by environment.
        /// </summary>
        void SetCurrentServices();
    }
}
