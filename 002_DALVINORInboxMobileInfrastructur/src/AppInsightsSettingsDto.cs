namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Application Insights settings sent by the API and kept in the device preferences.
    /// </summary>
    public partial class AppInsightsSettingsDto
    {
        /// <summary>
        /// The least severe level sent to Application Insights; levels after it in LogSeverityLevel are
        /// filtered out.
        /// </summary>
        public LogSeverityLevel MinimalLogLevel { get; set; }

        public bool LogCustomEvents { get; set; }

        public bool LogDependencies { get; set; }
    }
}
