/*
 * A grid that widens its title label to the screen width on each size change and points the
 * favorite button's icon binding at the add or remove icon of the bound document's theme.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public partial class DocumentPreviewNavigationCluster : Grid
{
    private DocumentViewModel? ViewModel => BindingContext as DocumentViewModel;

    public DocumentPreviewNavigationCluster()
	{
		InitializeComponent();
	}
    void OnDocumentTitleGridSizeChanged(object? sender, EventArgs e)
    {
        var deviceWidht = DeviceDisplay.Current.MainDisplayInfo.Width;
        var density = DeviceDisplay.Current.MainDisplayInfo.Density;
        // Divides pixels by density to get device-independent units, e.g. 1080 px at density 2.75
        // gives about 392.7, so the label requests about 252.7.
        var deviceWidthDensityIndependent = deviceWidht / density;

        DocumentTitleLabel.WidthRequest = deviceWidthDensityIndependent - 140;

    }

    public void UpdateSetFavoriteButtonIcon()
    {
        var favoriteButtonIconBindingPath = this.ViewModel.IsFavorite ? nameof(ThemeViewModel.RemoveFromFavoriteButtonIcon) : nameof(ThemeViewModel.AddToFavoriteButtonIcon);
        // The path is relative to the button's binding context, e.g.
        // "ThemeViewModel.AddToFavoriteButtonIcon" when the document is not a favorite.
        this.FavoriteButton.SetBinding(ImageButton.SourceProperty, $"{nameof(DocumentViewModel.ThemeViewModel)}.{favoriteButtonIconBindingPath}");
    }
}
