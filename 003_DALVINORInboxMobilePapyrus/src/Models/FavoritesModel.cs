/*
 * Serializable favorites made of file and folder identifiers, written to JSON under "files" and
 * "folders". Any reports whether either list has an entry.
 */
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public class FavoritesModel
    {
        [JsonProperty("files")]
        public List<string> Files { get; } = new List<string>();

        [JsonProperty("folders")]
        public List<string> Folders { get; } = new List<string>();

        [JsonIgnore]
        public bool Any => this.Files != null && this.Files.Any() || this.Folders != null && this.Folders.Any();
    }
}
