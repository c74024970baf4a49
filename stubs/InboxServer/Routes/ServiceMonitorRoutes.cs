// Stand-in for the app's back ends: the service monitor API that
// InboxServiceMonitorApiClientService calls: the incidents open now, for the user of the token,
// each with whether that user acknowledged it. The Inbox API's own (obsolete) CurrentUserAsync
// calls the same route.
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;

namespace InboxServer.Routes;

public static class ServiceMonitorRoutes
{
    public static void MapServiceMonitorRoutes(this IEndpointRouteBuilder app)
    {
        app.MapGroup("/api/v{version}").RequireUser().MapGet("/incidents/currentUser", (HttpContext http, ServerState state) =>
            Results.Json(new
            {
                activeIncidents = state.Read(data => (data.Api["incidents"]?.AsArray() ?? [])
                    .Where(incident => incident["whenResolved"] == null)
                    .OrderBy(incident => incident["priority"]?.GetValue<int>())
                    .Select(incident =>
                    {
                        JsonObject item = (JsonObject)incident.DeepClone();
                        item["isAcknowledged"] = data.RecordsOf("incidentAcknowledgements")
                            .Any(row => row.Owner == CurrentUser.Of(http) && row.Item["incidentId"]?.GetValue<int>() == item["id"]?.GetValue<int>());
                        return item;
                    })
                    .ToList()),
            }));
    }
}
