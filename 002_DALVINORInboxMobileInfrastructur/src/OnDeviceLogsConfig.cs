/*
 * Holds the server's settings for on-device logging: a record id, whether logging is enabled, and
 * a maximum log file size in megabytes.
 */
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties pertaining to
    /// the current device logs configurations
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class OnDeviceLogsConfig 
    {
        [global::Newtonsoft.Json.JsonProperty("id", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; } = default!;

        /// <summary>
        /// A response without isEnabled reads as false, the same as an explicit false.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("isEnabled", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsEnabled { get; set; } = default!;

        /// <summary>
        /// The size is in whole megabytes, and a missing value reads as 0.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("maxLogFileSizeMb", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MaxLogFileSizeMb { get; set; } = default!;

    }

}
