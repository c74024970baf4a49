using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class NotificationsBulkOperationParams 
    {
        /// <summary>
        /// Gets or sets an optional filter indicating that only items marked as important will be affected.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("important", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Important { get; set; } = default!;

        /// <summary>
        /// Gets or sets an optional filter indicating that only items marked as flagged will be affected.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("flagged", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Flagged { get; set; } = default!;

        /// <summary>
        /// Gets or sets an optional filter indicating that only items that have not been marked as read will be affected.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("unread", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Unread { get; set; } = default!;

        /// <summary>
        /// Gets or sets the preset date range applied to the affected notifications.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("dateFilter", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public DateFilter DateFilter { get; set; } = default!;

        /// <summary>
        /// Gets or sets an optional filter that indicates which notification categories
        /// are affected. 
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("categories", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public ICollection<string?>? Categories { get; set; }

        /// <summary>
        /// Optional list of ids. Null is left out of the JSON; an empty list is still sent. Entries
        /// may themselves be null.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("ids", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public ICollection<string?>? Ids { get; set; }

        /// <summary>
        /// Gets or sets the action to undertake on the affected notifications.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("bulkAction", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public BulkAction BulkAction { get; set; } = default!;

    }

}
