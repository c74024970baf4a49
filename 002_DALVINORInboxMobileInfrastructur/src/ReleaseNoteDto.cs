/*
 * Holds one release note from the server, a version string and the note text, both optional.
 */
using System.Diagnostics.CodeAnalysis;
using System;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class ReleaseNoteDto 
    {
        /// <summary>
        /// The version is kept as free text and is not parsed, so whatever format the server sends
        /// is stored unchanged.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("version", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Version { get; set; }

        [global::Newtonsoft.Json.JsonProperty("note", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? Note { get; set; }

    }

}
