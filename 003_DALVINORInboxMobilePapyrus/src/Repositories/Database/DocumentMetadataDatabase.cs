/*
 * Table store for document metadata records, adding nothing to the generic base.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database
{
    public class DocumentMetadataDatabase: Database<DocumentMetadataRecord>
    {
    }
}
