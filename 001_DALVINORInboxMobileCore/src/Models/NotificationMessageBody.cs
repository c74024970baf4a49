/*
 * The Newtonsoft.Json shape of a notification body: a msgbody object holding an elements array,
 * where each element has a type, display text, an href and a style.
 */
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class NotificationMessageBody
    {
        [JsonProperty("msgbody")]
        public NotificationMessageBodyElements BodyElements { get; set; }
    }

    public class NotificationMessageBodyElements
    {
        [JsonProperty("elements")]
        public List<NotificationMessageBodyElement> Elements { get; set; }
        
    }

    public class NotificationMessageBodyElement
    {
        /// <summary>
        /// The type maps to the project enum, and an unknown name string makes deserialization
        /// throw.
        /// </summary>
        [JsonProperty("type")]
        public Enums.NotificationMessageBodyElementType Type { get; set; }

        [JsonProperty("display")]
        public string Display { get; set; }

        [JsonProperty("href")]
        public string Href { get; set; }

        [JsonProperty("style")]
        public string Style { get; set; }

    }
}
