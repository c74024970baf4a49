/*
 * Holds the fields of a service incident as the server delivers it: a numeric id and priority, an
 * optional name and message, a Severity read by name, and the time it was opened. Every property
 * may be missing from the JSON, but the four non-string ones reject an explicit null and fall back
 * to their defaults when omitted.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.ComponentModel.DataAnnotations;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class IncidentDtoBase 
    {
        /// <summary>
        /// Gets or sets the ID of the incident.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("id", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("name", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Name { get; set; }

        [global::Newtonsoft.Json.JsonProperty("message", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Message { get; set; }

        /// <summary>
        /// Severity is matched by member name, and a missing field leaves the enum's zero member.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("severity", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public Severity Severity { get; set; } = default!;

        /// <summary>
        /// A missing whenOpened leaves default(DateTimeOffset), which is MinValue with a zero
        /// offset, not the current time.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("whenOpened", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset WhenOpened { get; set; } = default!;

        /// <summary>
        /// A missing priority reads as 0.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("priority", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Priority { get; set; } = default!;

    }

}
