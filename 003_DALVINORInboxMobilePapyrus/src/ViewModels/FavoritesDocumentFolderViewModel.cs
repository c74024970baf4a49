/*
 * Shows a virtual folder whose document list is rebuilt on each read from favorite folders in a
 * shared folder dictionary and favorite documents from an inner sequence. Update messages go to
 * the base handler first; controls are refreshed only when favorite state changes or a new
 * document arrives, and exceptions are logged instead of rethrown.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Services;

namespace DALVINOR.Inbox.Mobile.Papyrus.ViewModels
{
    public class FavoritesDocumentFolderViewModel : DocumentFolderViewModel
    {
        private readonly IEnumerable<DocumentViewModel> _innerValues;
        private readonly Dictionary<string, DocumentFolderViewModel> _folders;

        /// <summary>
        /// Evaluated on every access, so each read returns a new list reflecting current favorite
        /// flags.
        /// </summary>
        public override List<IDocumentViewModel> Documents
            => EnumerateFavorites().ToList();

        public FavoritesDocumentFolderViewModel(
            string path,
            IEnumerable<DocumentViewModel> innerValues,
            Dictionary<string, DocumentFolderViewModel> folders,
            ILocalMetadataRepository _localMetadataRepository,
            DocumentsService documentsService,
            ILogger logger)
            : base(path, _localMetadataRepository, documentsService, logger)
        {
            Priority = 2;
            _innerValues = innerValues;
            _folders = folders;

            UpdateControls();
        }

        public override void Receive(DocumentUpdateMessage message)
        {
            try
            {
                base.Receive(message);
                if (message.UpdateFavoriteFolder || message.DocumentUpdateType == DocumentUpdateType.New)
                {
                    UpdateControls();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the base handler are logged here too, so a failure skips the
                // control refresh.
                _logger.LogExceptCancelledException(ex);
            }
        }

        private IEnumerable<IDocumentViewModel> EnumerateFavorites()
        {
            // Excluding favorites folders keeps this folder from listing itself; folders are
            // yielded before documents.
            foreach (var value in _folders.Values.Where(x => x.IsFavorite && x is not FavoritesDocumentFolderViewModel))
            {
                yield return value;
            }

            foreach (var value in _innerValues)
            {
                if (value.IsFavorite)
                {
                    yield return value;
                }
            }
        }
    }
}
