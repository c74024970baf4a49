using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class DeviceBecameOnlineRequest 
    {
        /// <summary>
        /// Gets or sets the ID of the installation.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("installationId", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        [global::System.ComponentModel.DataAnnotations.RegularExpression(@"^[a-zA-Z0-9._-]+$")]
        public string InstallationId { get; set; } = default!;

        /// <summary>
        /// Required.Always means the key must be present and non-null in both directions, or
        /// Newtonsoft throws.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("platform", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string Platform { get; set; } = default!;

        /// <summary>
        /// Must be present and non-null. The validation Required attribute also rejects an empty or
        /// whitespace-only string.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("pushChannel", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string PushChannel { get; set; } = default!;

        /// <summary>
        /// Gets or sets the model of the device that is running the app.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("deviceModel", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? DeviceModel { get; set; }

    }

}
