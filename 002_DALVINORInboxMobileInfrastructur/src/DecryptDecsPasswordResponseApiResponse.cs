/*
 * Carries the server's reply to a password-decrypt call as a status, an optional message and a
 * DecryptDecsPasswordResponse payload, all mapped by Newtonsoft.Json.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class DecryptDecsPasswordResponseApiResponse 
    {
        /// <summary>
        /// The type field may be missing but not null; it is read and written as the ResponseType
        /// member name, and when it is missing Type keeps the enum's zero value.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("type", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public ResponseType Type { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("message", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Message { get; set; }

        /// <summary>
        /// If the body has no data field, Data stays null despite its non-nullable type, while an
        /// explicit null in the JSON throws during deserialization.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("data", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public DecryptDecsPasswordResponse Data { get; set; } = default!;

    }

}
