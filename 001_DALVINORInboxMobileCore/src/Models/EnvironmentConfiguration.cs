/*
 * Builds the endpoint, sign-in and page-route settings for one of four deployment environments.
 * The constructor records the chosen environment and fills the properties from a fixed table in
 * GetDiscoveryUrl. It then passes the back-end, authority and telemetry endpoints through
 * HttpUrlUtilities.ToInboxServer, so that a single environment variable can redirect all of them.
 * CreateEnvironmentConfig rebuilds the configuration from the environment name last saved in
 * preferences, while CreateDefaultEnvironmentConfig yields Production. The properties stay
 * settable, so callers can change values after construction.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using System.Text.RegularExpressions;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class EnvironmentConfiguration
    {
        public string EnvironmentKey { get; set; }
        public string ApiConfiguration_BASE_URL { get; set; }
        public string ApiServiceMonitorConfiguration_BASE_URL { get; set; }
        public string MsalConfiguration_OIDC_AUTHORITY { get; set; }
        public string MsalConfiguration_USER_DOMAIN_NAME { get; set; }
        public string MsalConfiguration_CLIENT_ID { get; set; }
        public string MsalConfiguration_SABRE_TASK_BASE_URL { get; set; }
        public string ADFSLogin_TASC_OLD_URL { get; set; }
        public string ADFSLogin_RESERVE_PATH { get; set; }
        public string ApplicationRoutes_FORGOT_PASSWORD { get; set; }
        public string ApplicationRoutes_PRIVACY_POLICY { get; set; }
        public string ApplicationRoutes_MY_TRIP_INFO { get; set; }
        public string ApplicationInsightsConnectionString { get; set; }
        /// <summary>
        /// Holds the enum value the object was built for; EnvironmentKey holds the same choice as
        /// name text.
        /// </summary>
        public EnvironmentType DiscoveryEnvironment { get; set; }

        /// <summary>
        /// The properties are filled before the constructor returns. An environment outside the
        /// four handled ones makes it throw, so no half-filled object is returned.
        /// </summary>
        public EnvironmentConfiguration(EnvironmentType environmentType)
        {
            DiscoveryEnvironment = environmentType;
            // Despite its name, this call returns nothing; it assigns the properties directly as a
            // side effect.
            GetDiscoveryUrl(environmentType);
        }

        private void GetDiscoveryUrl(EnvironmentType environmentType)
        {
            // Each case assigns the same thirteen properties. A new property must be added to all
            // four branches, or it stays null for the environments that miss it.
            switch (environmentType)
            {
                case EnvironmentType.Integ:

                    EnvironmentKey = "Integ";
                    ApiConfiguration_BASE_URL = "https://inbox-api.integ.association.example";
                    ApiServiceMonitorConfiguration_BASE_URL = "https://inbox-servicemonitor-api.integ.association.example";
                    // The authority is a host plus a path with no scheme, unlike the API bases,
                    // and the later rewrite keeps it scheme-less.
                    MsalConfiguration_OIDC_AUTHORITY = "auth.integ.association.example/adfs";
                    MsalConfiguration_USER_DOMAIN_NAME = "integ.members.example";
                    MsalConfiguration_CLIENT_ID = "<integ-client-id>";
                    MsalConfiguration_SABRE_TASK_BASE_URL = "https://dtasc.association.example";
                    ADFSLogin_TASC_OLD_URL = "dtasc.association.example";
                    ADFSLogin_RESERVE_PATH = "dreserve.association.example";
                    ApplicationRoutes_FORGOT_PASSWORD = "https://dloginportal.association.example/resetpassword.aspx";
                    ApplicationRoutes_PRIVACY_POLICY = "https://www.integ.association.example/Public-Pages/Privacy-Statement";
                    ApplicationRoutes_MY_TRIP_INFO = "https://mytrip.integ.association.example/";
                    ApplicationInsightsConnectionString = "InstrumentationKey=<integ-instrumentation-key>;IngestionEndpoint=https://centralus-2.in.applicationinsights.azure.com/;LiveEndpoint=https://centralus.livediagnostics.monitor.azure.com/";
                    break;
                // QA has its own API hosts but shares every sign-in, login, route and telemetry
                // value with Integ.
                case EnvironmentType.QA:
                    EnvironmentKey = "QA";
                    ApiConfiguration_BASE_URL = "https://inbox-api-qa.integ.association.example";
                    ApiServiceMonitorConfiguration_BASE_URL = "https://inbox-servicemonitor-api-qa.integ.association.example";
                    MsalConfiguration_OIDC_AUTHORITY = "auth.integ.association.example/adfs";
                    MsalConfiguration_USER_DOMAIN_NAME = "integ.members.example";
                    MsalConfiguration_CLIENT_ID = "<integ-client-id>";
                    MsalConfiguration_SABRE_TASK_BASE_URL = "https://dtasc.association.example";
                    ADFSLogin_TASC_OLD_URL = "dtasc.association.example";
                    ADFSLogin_RESERVE_PATH = "dreserve.association.example";
                    ApplicationRoutes_FORGOT_PASSWORD = "https://dloginportal.association.example/resetpassword.aspx";
                    ApplicationRoutes_PRIVACY_POLICY = "https://www.integ.association.example/Public-Pages/Privacy-Statement";
                    ApplicationRoutes_MY_TRIP_INFO = "https://mytrip.integ.association.example/";
                    ApplicationInsightsConnectionString = "InstrumentationKey=<integ-instrumentation-key>;IngestionEndpoint=https://centralus-2.in.applicationinsights.azure.com/;LiveEndpoint=https://centralus.livediagnostics.monitor.azure.com/";
                    break;
                case EnvironmentType.UAT:
                    EnvironmentKey = "UAT";
                    ApiConfiguration_BASE_URL = "https://inbox-api.uat.association.example";
                    ApiServiceMonitorConfiguration_BASE_URL = "https://inbox-servicemonitor-api.uat.association.example";
                    MsalConfiguration_OIDC_AUTHORITY = "auth.uat.association.example/adfs";
                    MsalConfiguration_USER_DOMAIN_NAME = "uat.members.example";
                    MsalConfiguration_CLIENT_ID = "<uat-client-id>";
                    MsalConfiguration_SABRE_TASK_BASE_URL = "https://stasc.association.example";
                    ADFSLogin_TASC_OLD_URL = "stasc.association.example";
                    ADFSLogin_RESERVE_PATH = "sreserve.association.example";
                    ApplicationRoutes_FORGOT_PASSWORD = "https://sloginportal.association.example/resetpassword.aspx";
                    ApplicationRoutes_PRIVACY_POLICY = "https://www.uat.association.example/Public-Pages/Privacy-Statement";
                    ApplicationRoutes_MY_TRIP_INFO = "https://mytrip.uat.association.example/";
                    ApplicationInsightsConnectionString = "InstrumentationKey=<uat-instrumentation-key>;IngestionEndpoint=https://centralus-2.in.applicationinsights.azure.com/;LiveEndpoint=https://centralus.livediagnostics.monitor.azure.com/";
                    break;
                case EnvironmentType.Production:
                    EnvironmentKey = "Production";
                    ApiConfiguration_BASE_URL = "https://inbox-api.association.example";
                    ApiServiceMonitorConfiguration_BASE_URL = "https://inbox-servicemonitor-api.association.example";
                    MsalConfiguration_OIDC_AUTHORITY = "auth.association.example/adfs";
                    MsalConfiguration_USER_DOMAIN_NAME = "members.example";
                    MsalConfiguration_CLIENT_ID = "<production-client-id>";
                    MsalConfiguration_SABRE_TASK_BASE_URL = "https://tasc.association.example";
                    ADFSLogin_TASC_OLD_URL = "tasc.association.example";
                    ADFSLogin_RESERVE_PATH = "reserve.association.example";
                    ApplicationRoutes_FORGOT_PASSWORD = "https://loginportal.association.example/resetpassword.aspx";
                    ApplicationRoutes_PRIVACY_POLICY = "https://www.association.example/Public-Pages/Privacy-Statement";
                    ApplicationRoutes_MY_TRIP_INFO = "https://mytrip.association.example/";
                    ApplicationInsightsConnectionString = "InstrumentationKey=<production-instrumentation-key>;IngestionEndpoint=https://centralus-2.in.applicationinsights.azure.com/;LiveEndpoint=https://centralus.livediagnostics.monitor.azure.com/";
                    break;
                // Reached only for a value outside the four named members, such as a number cast
                // to the enum. The exception message is the enum type's name, not the rejected
                // value.
                default:
                    throw new ArgumentException(nameof(EnvironmentType));
            }

            // The back ends, pointed at the server stand-in where INBOX_SERVER_URL is set.
            ApiConfiguration_BASE_URL = HttpUrlUtilities.ToInboxServer(ApiConfiguration_BASE_URL);
            // Together with the API base above, these rewrites touch only four properties and the
            // telemetry endpoints. The domain name, client id, the ADFS login values and the route
            // pages keep their fixed values even when the variable is set.
            ApiServiceMonitorConfiguration_BASE_URL = HttpUrlUtilities.ToInboxServer(ApiServiceMonitorConfiguration_BASE_URL);
            MsalConfiguration_OIDC_AUTHORITY = HttpUrlUtilities.ToInboxServer(MsalConfiguration_OIDC_AUTHORITY);
            MsalConfiguration_SABRE_TASK_BASE_URL = HttpUrlUtilities.ToInboxServer(MsalConfiguration_SABRE_TASK_BASE_URL);
            // Each https run up to the next semicolon is rewritten on its own. The ingestion and
            // live endpoints therefore both move, while the instrumentation key is left as it is
            // because it contains no such run.
            ApplicationInsightsConnectionString = Regex.Replace(ApplicationInsightsConnectionString, "https://[^;]+", endpoint => HttpUrlUtilities.ToInboxServer(endpoint.Value));
        }

        /// <summary>
        /// Returns null when the stored name is missing, empty, or not one of the four enum names,
        /// so callers must handle a null result.
        /// </summary>
        public static EnvironmentConfiguration CreateEnvironmentConfig(IPreferencesService preferencesService)
        {
            // The empty-string fallback from preferences also ends up in the default branch below.
            var savedEnvironment = preferencesService.GetFromDefault<string?>("latestEnvironment", "");

            EnvironmentConfiguration? environmentConfiguration = null;
            // Matching is case-sensitive against nameof, so a stored "production" in lower case
            // falls through to null.
            switch (savedEnvironment)
            {
                case nameof(EnvironmentType.Integ):
                    environmentConfiguration = new EnvironmentConfiguration(EnvironmentType.Integ);
                    break;
                case nameof(EnvironmentType.UAT):
                    environmentConfiguration = new EnvironmentConfiguration(EnvironmentType.UAT);
                    break;
                case nameof(EnvironmentType.QA):
                    environmentConfiguration = new EnvironmentConfiguration(EnvironmentType.QA);
                    break;
                case nameof(EnvironmentType.Production):
                    environmentConfiguration = new EnvironmentConfiguration(EnvironmentType.Production);
                    break;
                default:
                    break;
            }
            return environmentConfiguration;
        }

        /// <summary>
        /// Builds Production without consulting preferences.
        /// </summary>
        public static EnvironmentConfiguration CreateDefaultEnvironmentConfig()
        {
            return new EnvironmentConfiguration(EnvironmentType.Production);
        }
    }
}
