using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class PointF 
    {
        /// <summary>
        /// Gets or sets a value indicating whether the point is empty.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("isEmpty", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsEmpty { get; set; } = default!;

        /// <summary>
        /// Gets or sets a value indicating the X position.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("x", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public float X { get; set; } = default!;

        /// <summary>
        /// Gets or sets a value indicating the Y position.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("y", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public float Y { get; set; } = default!;

    }

}
