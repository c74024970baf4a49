// Stand-in for the app's back ends: the Datasync table endpoints that DataSyncClient's offline
// tables pull from and push to (query, get, create, replace, soft delete).
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using InboxServer.Auth;
using InboxServer.State;
using Microsoft.AspNetCore.Mvc;

namespace InboxServer.Routes;

public static class TableRoutes
{
    /// <summary>Tables every user shares: /api/v1.0/{table}.</summary>
    public static readonly string[] SharedTables = ["categories", "subcategories", "applicationgroups"];

    /// <summary>Tables whose rows belong to the user of the token: /api/v1.0/currentUser/{table}.</summary>
    public static readonly string[] UserTables = ["notifications", "configurations", "subscriptions", "featurepopups", "acknowledgedpopups", "applications", "applicationsorder"];

    private const int PageSize = 50;

    public static void MapTableRoutes(this IEndpointRouteBuilder app)
    {
        foreach (string table in SharedTables)
        {
            MapTable(app.MapGroup($"/api/v1.0/{table}"), table, shared: true);
        }
        foreach (string table in UserTables)
        {
            MapTable(app.MapGroup($"/api/v1.0/currentUser/{table}"), table, shared: false);
        }
    }

    private static void MapTable(RouteGroupBuilder group, string table, bool shared)
    {
        group.RequireUser();
        string Owner(HttpContext http) => shared ? null : CurrentUser.Of(http);

        group.MapGet("", (HttpContext http, ServerState state) => Query(http, state, table, Owner(http)));
        group.MapGet("/{id}", (HttpContext http, ServerState state, string id) =>
            state.Read(data => Find(data, table, Owner(http), id) is TableRow row && !IsDeleted(row.Item)
                ? Results.Json(row.Item.DeepClone())
                : Results.NotFound()));
        group.MapPost("", (HttpContext http, ServerState state, [FromBody] JsonObject item) => Create(state, table, Owner(http), item));
        group.MapPut("/{id}", (HttpContext http, ServerState state, string id, [FromBody] JsonObject item) => Replace(http, state, table, Owner(http), id, item));
        group.MapDelete("/{id}", (HttpContext http, ServerState state, string id) => Delete(http, state, table, Owner(http), id));
    }

    /// <summary>
    /// The rows in updatedAt order, a page at a time ($skip, $top), with the filter the client
    /// sends for changes since its last pull ("updatedAt gt '...'"), deleted rows only when
    /// __includedeleted=true, and a nextLink while rows remain.
    /// </summary>
    private static IResult Query(HttpContext http, ServerState state, string table, string owner)
    {
        IQueryCollection query = http.Request.Query;
        DateTimeOffset since = DateTimeOffset.MinValue;
        if (query.ContainsKey("$filter"))
        {
            // Only a filter of the form "updatedAt gt '...'", with or without surrounding
            // parentheses, is accepted here; any other $filter is answered with 400, whereas the
            // Datasync server evaluates general OData $filter expressions.
            Match match = Regex.Match(query["$filter"].ToString(), @"^\(?updatedAt gt '([^']+)'\)?$");
            if (!match.Success || !DateTimeOffset.TryParse(match.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out since))
            {
                return Results.BadRequest($"Unsupported $filter: {query["$filter"]}");
            }
        }
        bool includeDeleted = query["__includedeleted"] == "true";
        int skip = int.TryParse(query["$skip"], out int s) ? Math.Max(0, s) : 0;
        int top = int.TryParse(query["$top"], out int t) ? Math.Clamp(t, 1, PageSize) : PageSize;

        (List<JsonNode> items, int count) = state.Read(data =>
        {
            // The query is always ordered by updatedAt, and any $orderby, $select or $count
            // parameter is ignored, unlike the Datasync server, which applies these OData options.
            // Only $filter, __includedeleted, $skip and $top are read.
            List<JsonObject> rows = Rows(data, table)
                .Where(row => row.Owner == owner && (includeDeleted || !IsDeleted(row.Item)) && UpdatedAt(row.Item) > since)
                .Select(row => row.Item)
                .OrderBy(UpdatedAt)
                .ToList();
            return (rows.Skip(skip).Take(top).Select(item => item.DeepClone()).ToList(), rows.Count);
        });

        string nextLink = skip + top < count
            ? $"{http.Request.PathBase}{http.Request.Path}{QueryString.Create(query.Where(q => q.Key != "$skip")).Add("$skip", (skip + top).ToString(CultureInfo.InvariantCulture))}"
            : null;
        return Results.Json(new { items, count, nextLink });
    }

    /// <summary>A new row; an id already taken is a conflict, answered with the row that holds it.</summary>
    private static IResult Create(ServerState state, string table, string owner, JsonObject item)
    {
        string id = item["id"]?.ToString() is { Length: > 0 } given ? given : Guid.NewGuid().ToString("D");
        return state.Write(data =>
        {
            List<TableRow> rows = Rows(data, table);
            if (rows.Find(row => Id(row.Item) == id) is TableRow existing)
            {
                return existing.Owner == owner ? Results.Json(existing.Item.DeepClone(), statusCode: StatusCodes.Status409Conflict) : Results.Conflict();
            }
            JsonObject stored = Stamp(data, (JsonObject)item.DeepClone(), id, deleted: false);
            rows.Add(new TableRow { Owner = owner, Item = stored });
            return Results.Json(stored.DeepClone(), statusCode: StatusCodes.Status201Created);
        });
    }

    /// <summary>
    /// Replaces a row. An If-Match version other than the row's is a conflict, answered with the
    /// server's row (412).
    /// </summary>
    private static IResult Replace(HttpContext http, ServerState state, string table, string owner, string id, JsonObject item)
    {
        if (item["id"]?.ToString() is { Length: > 0 } bodyId && bodyId != id)
        {
            return Results.BadRequest("The item's id differs from the one in the path.");
        }
        return state.Write(data =>
        {
            if (Find(data, table, owner, id) is not TableRow row || IsDeleted(row.Item))
            {
                return Results.NotFound();
            }
            if (!VersionMatches(http, row.Item))
            {
                return Results.Json(row.Item.DeepClone(), statusCode: StatusCodes.Status412PreconditionFailed);
            }
            row.Item = Stamp(data, (JsonObject)item.DeepClone(), id, deleted: false);
            return Results.Json(row.Item.DeepClone());
        });
    }

    /// <summary>Marks a row deleted (it still reaches pulls that ask for deleted rows), with the same version check.</summary>
    private static IResult Delete(HttpContext http, ServerState state, string table, string owner, string id) =>
        state.Write(data =>
        {
            if (Find(data, table, owner, id) is not TableRow row || IsDeleted(row.Item))
            {
                return Results.NotFound();
            }
            if (!VersionMatches(http, row.Item))
            {
                return Results.Json(row.Item.DeepClone(), statusCode: StatusCodes.Status412PreconditionFailed);
            }
            row.Item = Stamp(data, (JsonObject)row.Item.DeepClone(), id, deleted: true);
            return Results.NoContent();
        });

    public static List<TableRow> Rows(StateData data, string table)
    {
        if (!data.Tables.TryGetValue(table, out List<TableRow> rows))
        {
            data.Tables[table] = rows = new List<TableRow>();
        }
        return rows;
    }

    /// <summary>Sets the system properties of a row that is added or changed: id, updatedAt, a new version, deleted.</summary>
    public static JsonObject Stamp(StateData data, JsonObject item, string id, bool deleted)
    {
        item["id"] = id;
        item["updatedAt"] = data.NextTimestamp().ToString("o", CultureInfo.InvariantCulture);
        item["version"] = Guid.NewGuid().ToString("N");
        item["deleted"] = deleted;
        return item;
    }

    private static TableRow Find(StateData data, string table, string owner, string id) =>
        Rows(data, table).Find(row => row.Owner == owner && Id(row.Item) == id);

    private static string Id(JsonObject item) => item["id"]?.ToString();

    private static bool IsDeleted(JsonObject item) => item["deleted"]?.GetValue<bool>() == true;

    private static DateTimeOffset UpdatedAt(JsonObject item) =>
        DateTimeOffset.Parse(item["updatedAt"]!.ToString(), CultureInfo.InvariantCulture);

    private static bool VersionMatches(HttpContext http, JsonObject item)
    {
        string ifMatch = http.Request.Headers.IfMatch;
        return string.IsNullOrEmpty(ifMatch) || ifMatch == "*" || ifMatch.Trim('"') == item["version"]?.ToString();
    }
}
