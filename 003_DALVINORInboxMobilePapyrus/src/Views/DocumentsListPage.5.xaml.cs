/*
 * Supplies the page's recently viewed template; each read builds a new DataTemplate creating
 * RecentlyViewedDocumentView.
 */
using DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;
using Microsoft.Maui.Controls;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

public partial class DocumentsListPage : ContentPage
{
    private static DataTemplate RecentlyViewedDocumentTemplate => new DataTemplate(() => new RecentlyViewedDocumentView());
}
