/*
 * Request body serialized with Newtonsoft.Json under the camelCase names given by the attributes.
 * The push channel and the device model may be null.
 */
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class DeviceBecameOnlineRequest
    {
        [JsonProperty("installationId")]
        public string InstallationId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("pushChannel")]
        public string? PushChannel { get; set; }

        [JsonProperty("deviceModel")]
        public string? DeviceModel { get; set; }
    }
}
