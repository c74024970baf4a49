/*
 * Carries one device log entry to the server: a level, the message, the device model, OS version,
 * app version and the method that logged it. Every field is Required.Always, so deserializing JSON
 * that omits any of them or sets one to null throws, and the length limits take effect only when
 * data-annotation validation runs on the object.
 */
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace DALVINOR.Inbox.Mobile.Infrastructure
{
    /// <summary>
    /// Represents a JSON object with typed properties pertaining to
    /// the current device logs
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v12.0.0.0))")]
    public partial class LoggerParams 
    {
        /// <summary>
        /// LogLevel is a value type, so the data-annotation Required check passes for any level;
        /// the level is sent as its member name.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("level", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
        public LogLevel Level { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("message", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string Message { get; set; } = default!;

        /// <summary>
        /// Validation accepts 1 to 50 characters: an empty model or one of 51 characters fails,
        /// while exactly 50 passes.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("deviceModel", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 1)]
        public string DeviceModel { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("osVersion", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        [global::System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 1)]
        public string OsVersion { get; set; } = default!;

        [global::Newtonsoft.Json.JsonProperty("methodName", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        public string MethodName { get; set; } = default!;

        /// <summary>
        /// The app version is capped at 20 characters, so a 21-character build string fails
        /// validation.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("appVersion", Required = global::Newtonsoft.Json.Required.Always)]
        [global::System.ComponentModel.DataAnnotations.Required]
        [global::System.ComponentModel.DataAnnotations.StringLength(20, MinimumLength = 1)]
        public string AppVersion { get; set; } = default!;

    }

}
