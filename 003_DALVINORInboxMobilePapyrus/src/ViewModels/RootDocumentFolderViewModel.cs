/*
 * Builds a top-level document folder with a favourites sub-folder made from the same documents. It
 * registers that sub-folder in the shared folder map under FavoritesFolder. It lists the
 * favourites node first, only when it holds documents, followed by its own documents.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

public class RootDocumentFolderViewModel : DocumentFolderViewModel
{
    private readonly FavoritesDocumentFolderViewModel _favoritesDocumentFolderViewModel;

    public RootDocumentFolderViewModel(string path, IEnumerable<DocumentViewModel> innerValues, Dictionary<string, DocumentFolderViewModel> folders, ILocalMetadataRepository _localMetadataRepository, DocumentsService documentsService, ILogger logger) : base(path, _localMetadataRepository, documentsService, logger)
    {
        _favoritesDocumentFolderViewModel = new FavoritesDocumentFolderViewModel(FavoritesFolder, innerValues, folders, _localMetadataRepository, documentsService, logger) { Parent = this };
        // Dictionary.Add throws if the map already has a FavoritesFolder entry, so only one root
        // can be built per map.
        folders.Add(FavoritesFolder, _favoritesDocumentFolderViewModel);
    }

    public override IEnumerable<IDocumentViewModel> GetNodes()
    {
        // An empty favourites folder is left out rather than shown as an empty node.
        if (_favoritesDocumentFolderViewModel.Documents.Any())
        {
            yield return _favoritesDocumentFolderViewModel;
        }

        foreach (var document in Documents)
        {
            yield return document;
        }
    }
}
