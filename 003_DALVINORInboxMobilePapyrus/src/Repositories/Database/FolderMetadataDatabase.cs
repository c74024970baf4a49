using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database
{
    /// <summary>
    /// Table store for folder metadata records, adding nothing to the generic base.
    /// </summary>
    public class FolderMetadataDatabase: Database<FolderMetadataRecord>
    {
    }
}
