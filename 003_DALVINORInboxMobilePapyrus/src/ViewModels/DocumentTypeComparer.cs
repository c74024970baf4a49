namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

/// <summary>
/// Orders list items by kind: the Favorites folder first, then folders, then documents. Items of
/// the same kind compare equal, so a stable sort keeps their order.
/// </summary>
public class DocumentTypeComparer : IComparer<IDocumentViewModel>
{
    public int Compare(IDocumentViewModel? x, IDocumentViewModel? y)
    {
        return GetRank(x).CompareTo(GetRank(y));
    }

    private static int GetRank(IDocumentViewModel? item) => item switch
    {
        FavoritesDocumentFolderViewModel => 0,
        DocumentFolderViewModel => 1,
        _ => 2
    };
}
