using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models;

/// <summary>
/// Model class for the response of document content endpoint.
/// </summary>
public class DocumentContentResponse
{
    /// <summary>
    /// The GUID of the document.
    /// </summary>
    [JsonProperty("documentId")]
    public string DocumentId { get; set; }
    
    /// <summary>
    /// The base-64 encoded byte array of the document.
    /// </summary>
    [JsonProperty("documentStream")]
    public string DocumentStream { get; set; }
}
