using System.Diagnostics.CodeAnalysis;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class MinimumSupportedMobileAppVersionDto 
    {
        /// <summary>
        /// Gets or sets a value indicating whether the device is running a version that is supported.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("supported", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Supported { get; set; } = default!;

        /// <summary>
        /// Gets or sets the date at which the current device becomes unsupported.  If <c>supported</c>
        /// is false, then this date is the date at which the device becomes unsupported.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("forcedUpdateDate", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset ForcedUpdateDate { get; set; } = default!;

    }

}
