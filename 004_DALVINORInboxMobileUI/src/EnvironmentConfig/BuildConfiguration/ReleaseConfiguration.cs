/*
 * Supplies the environment list and the starting environment for release builds, asking
 * InfrastructureSetup for each server set with the shared logger. All four environments are
 * offered, and the starting one depends on the beta flag given at construction.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration
{
    public class ReleaseConfiguration : IBuildConfiguration
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Fixed at construction, this flag picks UAT instead of Production as the default.
        /// </summary>
        private readonly bool _isBeta;
        public ReleaseConfiguration(ILogger logger, bool isBeta = false)
        {
            _logger = logger;
            _isBeta = isBeta;
        }
        /// <summary>
        /// Each call builds a new list in the order Integ, QA, UAT, Production.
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

        public EnvironmentConfiguration DefaultEnvironment()
        {
            // Beta builds start on UAT; all other release builds start on Production.
            return _isBeta ? InfrastructureSetup.GetServers(EnvironmentType.UAT, _logger) : InfrastructureSetup.GetServers(EnvironmentType.Production, _logger);
        }
    }
}
