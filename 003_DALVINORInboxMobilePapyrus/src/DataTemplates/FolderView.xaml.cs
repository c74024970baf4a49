/*
 * Shows a document folder and keeps its frame background and icon bound to theme values on the
 * current view model. On each binding context change, it detaches its handler from the view model
 * it last subscribed to, attaches to the new one and sets the background binding. Later IsSelected
 * changes reset that binding. The icon path depends on whether the context is a favorites folder.
 */
using System.ComponentModel;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

public partial class FolderView : ContentView
{
    /// <summary>
    /// Null when the context is not a DocumentFolderViewModel; in that case nothing is subscribed.
    /// </summary>
    private DocumentFolderViewModel ViewModel => BindingContext as DocumentFolderViewModel;

    /// <summary>
    /// Holds the only view model carrying this view's handler.
    /// </summary>
    private DocumentFolderViewModel _subscribedViewModel;

    public FolderView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        // Unsubscribe from the old view model; BindingContext already holds the new context here,
        // so the previously subscribed one is tracked separately, else the old one keeps
        // holding a handler.
        if (_subscribedViewModel != null)
        {
            _subscribedViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _subscribedViewModel = null;
        }
        
        base.OnBindingContextChanged();

        if (ViewModel != null)
        {
            RefreshBackgroundColor();
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            _subscribedViewModel = ViewModel;
        }

        var iconBindingPropertyName = "FolderIcon";

        // This check runs even when the context is null or of another type, so the folder icon is
        // the default.
        if (this.BindingContext is FavoritesDocumentFolderViewModel)
        {
            iconBindingPropertyName = "FavoriteIcon";
        }
        
        IconImage.SetBinding(Image.SourceProperty, $"ThemeViewModel.{iconBindingPropertyName}");
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DocumentFolderViewModel.IsSelected))
        {
            RefreshBackgroundColor();
        }
    }

    private void RefreshBackgroundColor()
    {
        // For example, when IsSelected is true the frame binds to
        // ThemeViewModel.PrimarySelectionColor; with no view model it falls back to the tertiary
        // color.
        var fillPropertyName = (ViewModel?.IsSelected ?? false) ? "PrimarySelectionColor" : "TertiaryBackgroundColor";

        this.FolderFrame.SetBinding(VisualElement.BackgroundColorProperty, $"ThemeViewModel.{fillPropertyName}");
    }

    protected override async void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }
}
