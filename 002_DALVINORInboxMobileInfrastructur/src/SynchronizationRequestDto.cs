using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Asks the API to tell the user's other devices, by a silent push, to synchronize.
    /// </summary>
    public partial class SynchronizationRequestDto
    {
        /// <summary>
        /// Sent as the camel-cased name ("refreshSubscriptions"), the action name a silent push carries.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter), typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
        public PushNotificationAction Action { get; set; }
    }
}
