// Stand-in for Microsoft.Datasync.Client (not served): how synced items are written as JSON, on
// the wire and in the offline store (camel-case names, dates kept as sent).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Datasync.Client;

internal static class DatasyncJson
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        DateParseHandling = DateParseHandling.None
    };

    private static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

    internal static JObject ToJObject(object item) => JObject.FromObject(item, Serializer);

    internal static T ToItem<T>(JObject item) => item.ToObject<T>(Serializer);

    internal static JObject Parse(string json) => JsonConvert.DeserializeObject<JObject>(json, Settings);

    internal static string Text(JObject item) => item.ToString(Formatting.None);

    internal static DateTimeOffset? UpdatedAt(JObject item) =>
        item.Value<string>("updatedAt") is string value ? DateTimeOffset.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : null;
}
