using System.ComponentModel;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

/// <summary>
/// Shows a downloaded document; its BindingContext is the DocumentViewModel that pushed it.
/// </summary>
public partial class DocumentPreviewPage : ContentPage
{
    private DocumentViewModel? ViewModel => BindingContext as DocumentViewModel;

    public DocumentPreviewPage()
    {
        InitializeComponent();

        // Links tapped inside the document are cancelled by the viewer and opened by the document.
        PdfView.RequestedNavigation += url => ViewModel?.NavigateToDocument(url);
    }

    protected override void OnBindingContextChanged()
    {
        // Unsubscribe from the old view model while ViewModel still returns it.
        if (ViewModel != null)
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        base.OnBindingContextChanged();

        if (ViewModel != null)
        {
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            NavigationCluster.UpdateSetFavoriteButtonIcon();
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DocumentViewModel.IsFavorite))
        {
            NavigationCluster.UpdateSetFavoriteButtonIcon();
        }
    }
}
