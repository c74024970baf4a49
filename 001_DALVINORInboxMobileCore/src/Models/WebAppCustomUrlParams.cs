/*
 * Parameters for handling a custom URL: a command type, a replacement parameter, and a map from
 * URL keys to templates.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;

namespace DALVINOR.Inbox.Mobile.Core.Models
{
    public class WebAppCustomUrlParams
    {
        public CustomUrlHandlerCommandType CommandType { get; set; }
        public string ReplaceCommandParam { get; set; }
        public Dictionary<string, string> UrlKeyTemplateDictionary { get; set; }
    }
}
