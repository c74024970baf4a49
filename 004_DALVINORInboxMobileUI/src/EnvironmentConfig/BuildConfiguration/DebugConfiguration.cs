using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration
{
    /// <summary>
    /// Choices for debug builds, covering all four environments.
    /// </summary>
    public class DebugConfiguration : IBuildConfiguration
    {
        private readonly ILogger _logger;

        public DebugConfiguration(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Each call builds a fresh list, Integ first and Production last.
        /// </summary>
        public List<EnvironmentConfiguration> AvailableEnvironments()
        {
            return
            [
                InfrastructureSetup.GetServers(EnvironmentType.Integ, _logger),
                InfrastructureSetup.GetServers(EnvironmentType.QA, _logger),
                InfrastructureSetup.GetServers(EnvironmentType.UAT, _logger),
                InfrastructureSetup.GetServers(EnvironmentType.Production, _logger)
            ];
        }

        /// <summary>
        /// Integ is used when no saved environment exists.
        /// </summary>
        public EnvironmentConfiguration DefaultEnvironment()
        {
			return InfrastructureSetup.GetServers(EnvironmentType.Integ, _logger);
		}
    }
}
