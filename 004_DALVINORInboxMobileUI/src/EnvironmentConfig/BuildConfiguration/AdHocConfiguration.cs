using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration
{
    /// <summary>
    /// Choices for ad hoc builds; Production is never offered here.
    /// </summary>
    public class AdHocConfiguration : IBuildConfiguration
    {
        private readonly ILogger _logger;

        public AdHocConfiguration(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Each call builds a fresh list of Integ, QA and UAT.
        /// </summary>
        public List<EnvironmentConfiguration> AvailableEnvironments()
        {
            return
            [
                InfrastructureSetup.GetServers(EnvironmentType.Integ, _logger),
                InfrastructureSetup.GetServers(EnvironmentType.QA, _logger),
                InfrastructureSetup.GetServers(EnvironmentType.UAT, _logger)
            ];
        }

        /// <summary>
        /// UAT is used when no saved environment can be restored.
        /// </summary>
        public EnvironmentConfiguration DefaultEnvironment()
        {
			return InfrastructureSetup.GetServers(EnvironmentType.UAT, _logger);
		}

        
    }
}
