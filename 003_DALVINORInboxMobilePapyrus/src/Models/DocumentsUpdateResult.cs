/*
 * Pairs an optional list of document metadata records with a RequiresUpdate flag that starts as
 * true.
 */
using System.Collections.Generic;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public class DocumentsUpdateResult
    {

        public List<DocumentMetadataRecord>? Documents { get; set; }

        public bool RequiresUpdate { get; set; } = true;
    }
}
