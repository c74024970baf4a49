/*
 * Wraps a login result from the server in the same status, message and data envelope, with a
 * DecsLoginResponse as the payload that Newtonsoft.Json fills from the response body.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class DecsLoginResponseApiResponse 
    {
        /// <summary>
        /// Sent and received as the ResponseType member name rather than its number; a JSON null
        /// here makes deserialization fail.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("type", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public ResponseType Type { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("message", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Message { get; set; }

        /// <summary>
        /// Left null when the body has no data field, and an explicit null in the JSON is rejected.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("data", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public DecsLoginResponse Data { get; set; } = default!;

    }

}
