using DALVINOR.Inbox.Mobile.Core.Models;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration;

/// <summary>
/// Supplies the environments the build can use and the one chosen by default.
/// </summary>
public interface IBuildConfiguration
{
    /// <summary>
    ///  Get available environments
    /// </summary>
    public List<EnvironmentConfiguration> AvailableEnvironments();

    /// <summary>
    /// Get default environment
    /// </summary>
    public EnvironmentConfiguration DefaultEnvironment();
}
