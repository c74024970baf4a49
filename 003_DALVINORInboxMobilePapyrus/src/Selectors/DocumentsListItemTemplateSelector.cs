/*
 * Chooses the list item template from the item's view model type: folders, documents, and search
 * results, where results flagged IsRecentlyViewed get their own template. Any other item type
 * throws, so a new list item type needs a branch here.
 */
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Selectors;

public class DocumentsListItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate FolderView { get; set; }

    public DataTemplate DocumentView { get; set; }

    public DataTemplate ResultView { get; set; }

    public DataTemplate RecentlyViewedDocumentView { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is DocumentFolderViewModel)
        {
            return FolderView;
        }

        if (item is DocumentViewModel)
        {
            return DocumentView;
        }

        if (item is DocumentResultViewModel result)
        {
            return result.IsRecentlyViewed ? RecentlyViewedDocumentView : ResultView;
        }

        throw new NotImplementedException("Unknown document list item type");
    }
}
