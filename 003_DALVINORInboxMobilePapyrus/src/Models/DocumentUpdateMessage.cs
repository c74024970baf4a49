/*
 * Holds a path, an update kind that defaults to New, and a favorite-folder flag.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public  class DocumentUpdateMessage
    {

        public bool UpdateFavoriteFolder { get; set; }

        public DocumentUpdateType DocumentUpdateType { get; set; } = DocumentUpdateType.New;


        public string Path { get; set; } = string.Empty;

    }
}
