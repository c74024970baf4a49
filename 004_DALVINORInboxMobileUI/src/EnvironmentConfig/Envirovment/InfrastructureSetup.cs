/*
 * Maps each of four environment types to a prebuilt EnvironmentConfiguration and returns the entry
 * asked for, logging an error when there is none.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment;

public static class InfrastructureSetup
{
    /// <summary>
    /// One shared instance per type, created when the class is initialized, so every GetServers
    /// call for the same type returns the same object.
    /// </summary>
    private static Dictionary<EnvironmentType, EnvironmentConfiguration> environments =
        new Dictionary<EnvironmentType, EnvironmentConfiguration>
        {
            { EnvironmentType.Integ, new EnvironmentConfiguration(EnvironmentType.Integ) },
            { EnvironmentType.UAT, new EnvironmentConfiguration(EnvironmentType.UAT) },
            { EnvironmentType.Production, new EnvironmentConfiguration(EnvironmentType.Production) },
            { EnvironmentType.QA, new EnvironmentConfiguration(EnvironmentType.QA) }
        };

    public static EnvironmentConfiguration GetServers(EnvironmentType environment, ILogger logger)
    {
        // An unknown type leaves the out value at its default, null, so the caller gets null after
        // the error is logged rather than an exception.
        if (!environments.TryGetValue(environment, out EnvironmentConfiguration environmentConfiguration))
        {

            logger.LogError($"No configuration found for {environment}.", nameof(GetServers));
        }

        return environmentConfiguration;
    }
}
