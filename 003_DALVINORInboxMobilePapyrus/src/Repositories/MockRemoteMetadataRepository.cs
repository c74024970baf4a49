/*
 * Stands in for the remote metadata service. Metadata is fetched as JSON per logged-in user and
 * deserialized with Newtonsoft.Json, while favorites are built from the local tables. Setting and
 * deleting favorites do nothing and report success, so callers always see the remote update as
 * accepted.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database;
using Newtonsoft.Json;

namespace DALVINOR.Inbox.Mobile.Papyrus.Repositories;

public class MockRemoteMetadataRepository : IRemoteMetadataRepository
{
    private readonly IPreferencesService _preferencesService;
    private readonly DocumentMetadataDatabase _documentMetadataDatabase;
    private readonly FolderMetadataDatabase _folderMetadataDatabase;

    private readonly HttpClient client = new();

    public MockRemoteMetadataRepository(
        IPreferencesService preferencesService,
        DocumentMetadataDatabase documentMetadataDatabase,
        FolderMetadataDatabase folderMetadataDatabase)
    {
        _preferencesService = preferencesService;
        _documentMetadataDatabase = documentMetadataDatabase;
        _folderMetadataDatabase = folderMetadataDatabase;
    }

    public Task<bool> DeleteFavorites(FavoritesModel favorites)
    {
        return Task.FromResult(true);
    }

    public async Task<List<DocumentMetadataResponse>> FetchMetadata()
    {
        // The logged-in user id from preferences is appended to the request path; a response body
        // of JSON null deserializes to a null list.
        var response = await client.GetStringAsync("https://mock-metadata.example/config/" + _preferencesService.LoggedInUserId);
        var result = JsonConvert.DeserializeObject<List<DocumentMetadataResponse>>(response);
        return result;
    }

    /// <summary>
    /// Reports every locally stored document and folder as a favorite, regardless of their
    /// IsFavorite flags, so AssignUpdatedFavorites fed this model marks them all.
    /// </summary>
    public async Task<FavoritesModel> GetFavorites()
    {
        var docs = await _documentMetadataDatabase.List();
        var folders = await _folderMetadataDatabase.List();

        var model = new FavoritesModel();
        model.Files.AddRange(docs.Select(x => x.Id));
        model.Folders.AddRange(folders.Select(x => x.FolderPath));

        return model;
    }

    public Task<bool> SetFavorites(FavoritesModel favorites)
    {
        return Task.FromResult(true);
    }
}
