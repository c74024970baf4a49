/*
 * Builds the documents list page from its markup and binds it to the injected view model.
 */
using DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

public partial class DocumentsListPage : ContentPage
{
    /// <summary>
    /// Shared by all page instances; each use of the template creates a new FolderView.
    /// </summary>
    private static readonly DataTemplate FolderTemplate = new(() => new FolderView());

    public DocumentsListPage(DocumentPapyrusViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
