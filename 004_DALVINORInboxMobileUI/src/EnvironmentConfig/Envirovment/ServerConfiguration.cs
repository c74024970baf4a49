/*
 * Holds the environment the app currently targets and pushes its endpoints into shared static
 * constants. At construction it restores a saved environment from preferences, falling back to the
 * build configuration's default, records its discovery environment under "latestEnvironment", then
 * applies it. SetCurrentEnv only swaps Current and updates that preference; the static endpoints
 * and telemetry change only once SetCurrentServices is called afterwards. The environment list
 * itself comes from the build configuration strategy.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment
{
    public class ServerConfiguration : IServerConfiguration
    {
        private readonly IBuildConfiguration _configurationStrategy;
        private readonly IPreferencesService _preferencesService;
        private readonly TelemetryConfiguration _telemetryConfiguration;
        private readonly TelemetryClient _telemetryClient;
        public EnvironmentConfiguration Current { get; private set; }

        public ServerConfiguration(IBuildConfiguration strategy, IPreferencesService preferencesService, TelemetryConfiguration telemetryConfiguration, TelemetryClient telemetryClient)
        {
            _configurationStrategy = strategy;
            _preferencesService = preferencesService;
            _telemetryConfiguration = telemetryConfiguration;
            _telemetryClient = telemetryClient;
            var response = EnvironmentConfiguration.CreateEnvironmentConfig(_preferencesService);

            Current = response ?? _configurationStrategy.DefaultEnvironment();

            _preferencesService.SetToDefault<string>("latestEnvironment", Current.DiscoveryEnvironment.ToString());
  
            SetCurrentServices(Current);
        }

        /// <summary>
        /// Does not touch the static endpoints or telemetry, so call SetCurrentServices()
        /// afterwards for the change to reach API and sign-in settings.
        /// </summary>
        public void SetCurrentEnv(EnvironmentConfiguration servers)
        {
            Current = servers;
            _preferencesService.SetToDefault<string>("latestEnvironment", Current.DiscoveryEnvironment.ToString());
        }

        /// <summary>
        /// Delegates to the strategy, so the contents and order of the list depend on the build
        /// type.
        /// </summary>
        public List<EnvironmentConfiguration> GetAllAvailableEnvironments()
        {
            return _configurationStrategy.AvailableEnvironments();
        }

        public void SetCurrentServices(EnvironmentConfiguration environment)
        {
            // A null environment leaves every static setting and the telemetry target as they
            // were.
            if (environment != null)
            {
                Constants.DALVINORWebsiteExternalLinks.ADFSLogin.TASC_OLD_URL = environment.ADFSLogin_TASC_OLD_URL;
                Constants.DALVINORWebsiteExternalLinks.ADFSLogin.RESERVE_PATH = environment.ADFSLogin_RESERVE_PATH;
                Infrastructure.Constants.ApiConfiguration.BASE_URL = environment.ApiConfiguration_BASE_URL;
                Infrastructure.Constants.ApiConfiguration.SERVICE_MONITOR_BASE_URL = environment.ApiServiceMonitorConfiguration_BASE_URL;  
                Infrastructure.Constants.MsalConfiguration.OIDC_AUTHORITY = environment.MsalConfiguration_OIDC_AUTHORITY;
                Infrastructure.Constants.MsalConfiguration.USER_DOMAIN_NAME = environment.MsalConfiguration_USER_DOMAIN_NAME;
                Infrastructure.Constants.MsalConfiguration.CLIENT_ID = environment.MsalConfiguration_CLIENT_ID;
                // Must come after the OIDC_AUTHORITY assignment above, because it builds the
                // authority by putting the https scheme in front of that newly set value.
                Infrastructure.Constants.MsalConfiguration.AUTHORITY = $"https://{Infrastructure.Constants.MsalConfiguration.OIDC_AUTHORITY}";
                Infrastructure.Constants.MsalConfiguration.SABRE_TASK_BASE_URL = environment.MsalConfiguration_SABRE_TASK_BASE_URL;
                Constants.ApplicationRoutes.FORGOT_PASSWORD = environment.ApplicationRoutes_FORGOT_PASSWORD;
                Constants.ApplicationRoutes.PRIVACY_POLICY = environment.ApplicationRoutes_PRIVACY_POLICY;
                Constants.ApplicationRoutes.MY_TRIP_INFO = environment.ApplicationRoutes_MY_TRIP_INFO;
                SetTelemetryConnectionString(environment);
            }
        }

        /// <summary>
        /// Reapplies the current environment, for use after SetCurrentEnv.
        /// </summary>
        public void SetCurrentServices()
        {
            SetCurrentServices(Current);
        }

        private void SetTelemetryConnectionString(EnvironmentConfiguration environment)
        {
            // Reconfigures only when the connection string actually differs, so reapplying the
            // same environment leaves telemetry alone. Flush sends buffered items first, while the
            // old connection string is still set.
            if (environment.ApplicationInsightsConnectionString != _telemetryConfiguration.ConnectionString)
            {
                _telemetryClient.Flush();
                _telemetryConfiguration.ConnectionString = environment.ApplicationInsightsConnectionString;
            }
        }
    }
}
