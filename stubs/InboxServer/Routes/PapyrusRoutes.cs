// Stand-in for the app's back ends: the Papyrus API that Papyrus's RemoteMetadataRepository and
// RemoteFileRepository call: the documents' metadata, a document's file (base64 in JSON), and the
// user's favourite files and folders.
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;
using Microsoft.AspNetCore.Mvc;

namespace InboxServer.Routes;

public static class PapyrusRoutes
{
    public static void MapPapyrusRoutes(this IEndpointRouteBuilder app)
    {
        RouteGroupBuilder papyrus = app.MapGroup("/api/v1").RequireUser();

        papyrus.MapGet("/Documents/get-documents-metadata", (ServerState state) =>
            Results.Json(state.Read(data => data.RecordsOf("documents").Select(row =>
            {
                JsonObject metadata = (JsonObject)row.Item.DeepClone();
                metadata.Remove("documentStream");
                return metadata;
            }).ToList())));

        papyrus.MapGet("/Documents/get-document", (ServerState state, Guid documentId) =>
            state.Read(data => data.RecordsOf("documents").Find(row => row.Item["documentId"]?.GetValue<Guid>() == documentId) is TableRow row
                ? Results.Json(new { documentId, documentStream = row.Item["documentStream"]?.ToString() })
                : Results.NotFound()));

        papyrus.MapGet("/Favorites/get-favorites", (HttpContext http, ServerState state) =>
            Results.Json(state.Read(data => data.RecordsOf("favorites").Find(row => row.Owner == CurrentUser.Of(http))?.Item.DeepClone()
                ?? new JsonObject { ["files"] = new JsonArray(), ["folders"] = new JsonArray() })));
        papyrus.MapPost("/Favorites/add-favorites", (HttpContext http, ServerState state, [FromBody] JsonObject body) =>
            ChangeFavorites(state, CurrentUser.Of(http), body, (kept, given) => kept.Union(given)));
        papyrus.MapDelete("/Favorites/remove-favorites", (HttpContext http, ServerState state, [FromBody] JsonObject body) =>
            ChangeFavorites(state, CurrentUser.Of(http), body, (kept, given) => kept.Except(given)));
    }

    /// <summary>
    /// A document's record from its description (documentId, name, title, path, lastModified,
    /// isRestricted) and file: size and type come from the file, kept as base64.
    /// </summary>
    public static JsonObject Document(JsonObject description, byte[] content) => new()
    {
        ["documentId"] = description["documentId"]?.GetValue<Guid>() ?? Guid.NewGuid(),
        ["name"] = description["name"]?.ToString(),
        ["title"] = description["title"]?.ToString(),
        ["path"] = description["path"]?.ToString(),
        ["size"] = content.Length,
        ["type"] = "PDF",
        ["lastModified"] = description["lastModified"]?.GetValue<DateTime>() ?? DateTime.UtcNow,
        ["isRestricted"] = description["isRestricted"]?.GetValue<bool>() ?? false,
        ["documentStream"] = Convert.ToBase64String(content),
    };

    /// <summary>The user's favourites ({ files, folders }), made empty on first use.</summary>
    private static TableRow Favorites(StateData data, string user)
    {
        List<TableRow> rows = data.RecordsOf("favorites");
        if (rows.Find(row => row.Owner == user) is not TableRow favorites)
        {
            rows.Add(favorites = new TableRow { Owner = user, Item = new JsonObject { ["files"] = new JsonArray(), ["folders"] = new JsonArray() } });
        }
        return favorites;
    }

    /// <summary>Adds the given files and folders to the user's favourites, or removes them.</summary>
    private static IResult ChangeFavorites(ServerState state, string user, JsonObject body, Func<IEnumerable<string>, IEnumerable<string>, IEnumerable<string>> change) =>
        state.Write(data =>
        {
            TableRow favorites = Favorites(data, user);
            foreach (string list in new[] { "files", "folders" })
            {
                IEnumerable<string> kept = favorites.Item[list].AsArray().Select(node => node.ToString());
                IEnumerable<string> given = body[list]?.AsArray().Select(node => node?.ToString()) ?? [];
                favorites.Item[list] = new JsonArray(change(kept, given).Where(value => value != null).Select(value => (JsonNode)value).ToArray());
            }
            return Results.Ok();
        });
}
