/*
 * Builds the server configuration when constructed, and later points its current services at an
 * environment. The constructor creates a ReleaseConfiguration from the logger and the beta flag,
 * then wraps it with preferences and telemetry into ServerContext. Callers then use one of the two
 * Initialize methods. One builds the environment from stored preferences and the other uses
 * defaults; both hand the result to ServerContext.SetCurrentServices.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.BuildConfiguration;
using DALVINOR.Inbox.Mobile.UI.EnvironmentConfig.Envirovment;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace DALVINOR.Inbox.Mobile.UI.EnvironmentConfig
{
    public class ConfigurationManager : IConfigurationManager
    {
        private const string ANDROID_PACKAGE_NAME = "com.example.memberportal.mobile.beta";

        private const string APPLE_BUNDLE_ID = "com.example.memberportal.mobile";

        private readonly IPreferencesService _preferencesService;

        public ConfigurationManager(
            IPreferencesService preferencesService,
            ILogger logger,
            TelemetryConfiguration telemetryConfiguration,
            TelemetryClient telemetryClient)
        {
            _preferencesService = preferencesService;

            var config = new ReleaseConfiguration(logger, IsBeta);
            ServerContext = new ServerConfiguration(config, preferencesService,
                telemetryConfiguration, telemetryClient);
        }

        public IServerConfiguration ServerContext { get; }

        /// <summary>
        /// True only when the running app's package name equals the identifier for the current
        /// platform: the Android constant on Android, the Apple constant on every other platform.
        /// The constructor reads it when it builds the release configuration.
        /// </summary>
        public bool IsBeta =>
            (DeviceInfo.Current.Platform == DevicePlatform.Android ? ANDROID_PACKAGE_NAME : APPLE_BUNDLE_ID)
            == AppInfo.PackageName;

        public void InitializeEnvironmentVariables()
        {
            var environmentConfig = EnvironmentConfiguration.CreateEnvironmentConfig(_preferencesService);
            ServerContext.SetCurrentServices(environmentConfig);
        }

        public void InitializeDefaultEnvironmentVariables()
        {
            var environmentConfig = EnvironmentConfiguration.CreateDefaultEnvironmentConfig();
            ServerContext.SetCurrentServices(environmentConfig);
        }
    }
}
