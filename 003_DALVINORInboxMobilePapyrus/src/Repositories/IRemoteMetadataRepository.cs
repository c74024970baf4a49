/*
 * Contract for the server side: fetch document metadata, read favorites (which may be null), and
 * add or delete favorites, each reporting success as a bool.
 */
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public interface IRemoteMetadataRepository
{
    public Task<List<DocumentMetadataResponse>> FetchMetadata();
    public Task<FavoritesModel?> GetFavorites();
    public Task<bool> SetFavorites(FavoritesModel favorites);
    public Task<bool> DeleteFavorites(FavoritesModel favorites);
}
