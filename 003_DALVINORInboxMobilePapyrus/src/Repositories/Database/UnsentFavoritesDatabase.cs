using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database
{
    /// <summary>
    /// Table store for unsent favorites records, adding nothing to the generic base.
    /// </summary>
    public class UnsentFavoritesDatabase : Database<UnsentFavoritesRecord>
    {
    }
}
