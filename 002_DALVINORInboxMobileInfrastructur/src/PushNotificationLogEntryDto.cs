/*
 * Reports to the server that a push notification reached the device; the notification id and
 * receipt time are mandatory, while the device model and installation id are optional.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class PushNotificationLogEntryDto 
    {
        [global::Newtonsoft.Json.JsonProperty("notificationId", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string NotificationId { get; set; } = default!;

        /// <summary>
        /// DateTimeOffset cannot be null, so the data-annotation check passes for any value, while
        /// Required.Always still makes deserialization fail when the field is missing or null.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("whenReceivedOnDevice", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset WhenReceivedOnDevice { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("deviceModel", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? DeviceModel { get; set; }

        /// <summary>
        /// A null installation id is left out of the JSON.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("installationId", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? InstallationId { get; set; }

    }

}
