/*
 * Represents one inbox notification from the server on top of UserDtoBase: subject and body text,
 * a priority read by name, received and inserted timestamps, read and flagged state, category and
 * subcategory ids, and an optional source timestamp. Optional strings stay null when missing, and
 * the non-nullable fields reject an explicit null but fall back to their defaults when omitted.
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
    public partial class NotificationDto : UserDtoBase 
    {
        [global::Newtonsoft.Json.JsonProperty("subject", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Subject { get; set; }

        [global::Newtonsoft.Json.JsonProperty("body", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Body { get; set; }

        /// <summary>
        /// Priority uses NotificationPriority member names in JSON, and a name the enum does not
        /// define throws.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("priority", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public NotificationPriority Priority { get; set; } = default!;

        /// <summary>
        /// If whenReceived is omitted, the value is default(DateTimeOffset) rather than a real
        /// receipt time.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("whenReceived", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset WhenReceived { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("whenInserted", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset WhenInserted { get; set; } = default!;

        /// <summary>
        /// IsRead and IsFlagged default to false when their fields are missing, so an omitted
        /// isRead reads as unread.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("isRead", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsRead { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("isFlagged", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsFlagged { get; set; } = default!;

        /// <summary>
        /// Category ids are plain strings and stay null when the JSON has no category field.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("notificationCategoryId", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? NotificationCategoryId { get; set; }

        [global::Newtonsoft.Json.JsonProperty("notificationSubCategoryId", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? NotificationSubCategoryId { get; set; }

        /// <summary>
        /// Unlike the other timestamps this one is nullable, so a missing or null sourceTimestamp
        /// stays null and is left out when serializing.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("sourceTimestamp", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? SourceTimestamp { get; set; }

    }

}
