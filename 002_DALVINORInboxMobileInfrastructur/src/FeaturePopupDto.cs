/*
 * Describes one feature popup as read from or sent to the server: where the arrow and the popup
 * sit, the text shown, the page route it belongs to and its place in the order, on top of the
 * fields of UserDtoBase. Two integers give the order, pageOrder across pages and
 * popupOrderWithinPage inside one page.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;
using DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class FeaturePopupDto : UserDtoBase 
    {
        /// <summary>
        /// Must not be null if present; when the field is missing, the property keeps its default
        /// value and no error is raised.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("arrowCoordinates", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public PointF ArrowCoordinates { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("popupCoordinates", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public PointF PopupCoordinates { get; set; } = default!;

        /// <summary>
        /// Optional: a missing or null title both leave TitleText null, and a null title is left
        /// out when serializing.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("titleText", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? TitleText { get; set; }

        [global::Newtonsoft.Json.JsonProperty("bodyText", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? BodyText { get; set; }

        /// <summary>
        /// A null route is left out of outgoing JSON rather than written as null.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("pageRoute", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? PageRoute { get; set; }

        /// <summary>
        /// A missing pageOrder reads as 0, the same as an explicit 0, so the two cannot be told
        /// apart.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("pageOrder", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PageOrder { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("popupOrderWithinPage", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PopupOrderWithinPage { get; set; } = default!;

        /// <summary>
        /// Written as the PopupArrowDirection member name; a name the enum does not define fails
        /// deserialization, and a missing field gives the enum's zero member.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("arrowDirection", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public PopupArrowDirection ArrowDirection { get; set; } = default!;

        /// <summary>
        /// An optional selector string; null is allowed and is skipped on output.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("targetElementSelector", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
        public string? TargetElementSelector { get; set; }

    }

}
