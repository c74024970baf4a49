// Stand-in for the app's back ends: the admin route that adds, while the server runs, a
// notification to a user's inbox, a document to Papyrus or an incident to the service monitor.
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;
using Microsoft.AspNetCore.Mvc;

namespace InboxServer.Routes;

public static class AdminRoutes
{
    public static void MapAdminRoutes(this IEndpointRouteBuilder app)
    {
        RouteGroupBuilder admin = app.MapGroup("/admin").RequireUser();

        // A notification row for the user its userId names; the next pull of that user brings it.
        admin.MapPost("/notifications", (ServerState state, [FromBody] JsonObject body) => state.Write(data =>
        {
            string owner = body["userId"]?.ToString();
            if (data.FindUser(owner) == null)
            {
                return Results.BadRequest("userId names no user.");
            }
            JsonObject item = (JsonObject)body.DeepClone();
            item["whenReceived"] ??= DateTimeOffset.UtcNow;
            item = TableRoutes.Stamp(data, item, item["id"]?.ToString() ?? Guid.NewGuid().ToString("D"), deleted: false);
            TableRoutes.Rows(data, "notifications").Add(new TableRow { Owner = owner, Item = item });
            return Results.Json(item.DeepClone(), statusCode: StatusCodes.Status201Created);
        }));

        // A document: its name, title, path and the PDF as base64 in "content".
        admin.MapPost("/documents", (ServerState state, [FromBody] JsonObject body) =>
        {
            byte[] content;
            try
            {
                content = Convert.FromBase64String(body["content"]?.ToString() ?? "");
            }
            catch (FormatException)
            {
                return Results.BadRequest("content is not base64.");
            }
            JsonObject description = (JsonObject)body.DeepClone();
            description["lastModified"] ??= DateTime.UtcNow;
            JsonObject document = PapyrusRoutes.Document(description, content);
            state.Write(data =>
            {
                data.RecordsOf("documents").Add(new TableRow { Item = (JsonObject)document.DeepClone() });
                return true;
            });
            document.Remove("documentStream");
            return Results.Json(document, statusCode: StatusCodes.Status201Created);
        });

        // An incident, open from now, with the next id.
        admin.MapPost("/incidents", (ServerState state, [FromBody] JsonObject body) => state.Write(data =>
        {
            JsonArray incidents = (data.Api["incidents"] ??= new JsonArray()).AsArray();
            JsonObject incident = (JsonObject)body.DeepClone();
            incident["id"] = incidents.Select(item => item["id"]?.GetValue<int>() ?? 0).DefaultIfEmpty().Max() + 1;
            incident["whenOpened"] ??= DateTimeOffset.UtcNow;
            incidents.Add(incident);
            return Results.Json(incident.DeepClone(), statusCode: StatusCodes.Status201Created);
        }));
    }
}
