/*
 * Models an error body returned by the API, with type, title, status, detail and instance fields
 * plus a bag for any other JSON properties. When reading, Newtonsoft.Json puts unknown properties
 * into AdditionalProperties, and when serializing it writes them back as top-level fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class ProblemDetails 
    {
        [global::Newtonsoft.Json.JsonProperty("type", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Type { get; set; }

        [global::Newtonsoft.Json.JsonProperty("title", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Title { get; set; }

        /// <summary>
        /// Nullable, so a body without status stays null rather than 0.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("status", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Status { get; set; }

        [global::Newtonsoft.Json.JsonProperty("detail", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Detail { get; set; }

        [global::Newtonsoft.Json.JsonProperty("instance", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Instance { get; set; }

        /// <summary>
        /// Created lazily by the getter below, so an object whose extra properties are never
        /// touched allocates no dictionary.
        /// </summary>
        private IDictionary<string, object?>? _additionalProperties;

        [global::Newtonsoft.Json.JsonExtensionData]
        public IDictionary<string, object?> AdditionalProperties
        {
            // The getter never returns null: on first access, or after null was assigned, it
            // creates and stores an empty dictionary.
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object?>()); }
            set { _additionalProperties = value; }
        }


    }

}
