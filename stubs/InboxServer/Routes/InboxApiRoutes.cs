// Stand-in for the app's back ends: the Inbox API's routes that InboxApiSpecClientService.Routes
// names, other than the Datasync tables (TableRoutes) and the incidents of the current user
// (ServiceMonitorRoutes, the same route on both APIs); and the /healthz that InternetStateProvider
// probes. Every answer is computed from the state and the user of the bearer token.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;
using Microsoft.AspNetCore.Mvc;

namespace InboxServer.Routes;

public static class InboxApiRoutes
{
    public static void MapInboxApiRoutes(this IEndpointRouteBuilder app)
    {
        // The reachability probe sends no token; nor does the on-device logs configuration, which
        // the app pulls before it signs in (to log the sign-in itself).
        app.MapGet("/healthz", () => Results.Text("Healthy"));
        app.MapGet("/api/v{version}/ondevicelogsconfig", (ServerState state) => Results.Json(state.Read(data => data.Api["onDeviceLogsConfig"]?.DeepClone())));

        RouteGroupBuilder api = app.MapGroup("/api/v{version}").RequireUser();

        api.MapGet("/appinsightssettings", (ServerState state) => Results.Json(state.Read(data => data.Api["appInsightsSettings"]?.DeepClone())));

        api.MapGet("/applications", (HttpContext http, ServerState state) => Results.Json(Applications(http, state).Select(application => application["name"]?.ToString())));
        api.MapGet("/applications/list", (HttpContext http, ServerState state) => Results.Json(Applications(http, state)));

        api.MapPut("/installations", (HttpContext http, ServerState state, [FromBody] JsonObject body) => SaveInstallation(http, state, body, online: false));
        api.MapPost("/installations/devicebecameonline", (HttpContext http, ServerState state, [FromBody] JsonObject body) => SaveInstallation(http, state, body, online: true));
        // Deleting is idempotent: the app deletes its installation before it creates it at every
        // sign-in, a first one included.
        api.MapDelete("/installations/{id}", (HttpContext http, ServerState state, string id) =>
            state.Write(data =>
            {
                data.RecordsOf("installations").RemoveAll(row => row.Owner == CurrentUser.Of(http) && row.Item["installationId"]?.ToString() == id);
                return Results.NoContent();
            }));

        api.MapPost("/logs", (HttpContext http, ServerState state, [FromBody] JsonObject body) => Keep(http, state, "logs", body));
        api.MapPost("/pushnotificationlog", (HttpContext http, ServerState state, [FromBody] JsonObject body) => Keep(http, state, "pushNotificationLogs", body));

        api.MapGet("/minimumsupportedversion", (ServerState state, string userAppVersion) =>
            Version.TryParse(userAppVersion, out Version version) ? Results.Json(IsSupported(state, version)) : Results.BadRequest("userAppVersion is not a version."));
        api.MapGet("/supportedversion", (ServerState state, string userAppVersion) =>
            Version.TryParse(userAppVersion, out Version version)
                ? Results.Json(new { supported = IsSupported(state, version), forcedUpdateDate = state.Read(data => data.Api["supportedVersion"]?["forcedUpdateDate"]?.DeepClone()) })
                : Results.BadRequest("userAppVersion is not a version."));

        foreach ((string route, string list) in new[] { ("/contacts/natlist", "contacts"), ("/contacts/hotlines", "hotlines") })
        {
            api.MapGet(route, (ServerState state) => Results.Json(state.Read(data => data.Api[list]?["items"]?.DeepClone() ?? new JsonArray())));
            api.MapGet($"{route}/maxlastupdate", (ServerState state) => Results.Json(state.Read(data => data.Api[list]?["lastUpdate"]?.DeepClone())));
        }

        api.MapGet("/notifications/unreadcount", (HttpContext http, ServerState state) =>
            Results.Json(state.Read(data => TableRoutes.Rows(data, "notifications").Count(row => row.Owner == CurrentUser.Of(http) && !Is(row.Item, "deleted") && !Is(row.Item, "isRead")))));
        api.MapPost("/notifications/bulkupdate", (HttpContext http, ServerState state, [FromBody] JsonObject body) => BulkUpdate(http, state, body));

        api.MapGet("/permissions/isadmin", (HttpContext http, ServerState state) => Results.Json(User(http, state).PermissionGroups.Count > 0));
        api.MapGet("/permissions/permissiongroups", (HttpContext http, ServerState state) => Results.Json(User(http, state).PermissionGroups));
        api.MapGet("/permissions/permittedtoreadpilotsdata", (HttpContext http, ServerState state) =>
            Results.Json(User(http, state).PermissionGroups.Any(group => group is "Level1" or "Level2")));
        api.MapGet("/permissions/islevel1admin", (HttpContext http, ServerState state) => Results.Json(User(http, state).PermissionGroups.Contains("Level1")));
        api.MapGet("/permissions/level1level2adminrolenames", (HttpContext http, ServerState state) =>
            Results.Json(User(http, state).PermissionGroups.Select(group => state.Read(data => data.Api["adminRoleNames"]?[group]?.ToString())).Where(name => name != null)));

        api.MapGet("/releasenotes", (ServerState state, string userAppVersion) =>
            ReleaseNotes(state).FirstOrDefault(note => note.Version == ParseVersion(userAppVersion)).Note is JsonNode note ? Results.Json(note) : Results.NotFound());
        api.MapGet("/releasenotes/all", (ServerState state, string toVersionIncluding) =>
            Results.Json(ReleaseNotes(state).Where(note => note.Version <= ParseVersion(toVersionIncluding)).OrderByDescending(note => note.Version).Select(note => note.Note)));

        api.MapPost("/decs/login", (HttpContext http, ServerState state, [FromBody] JsonObject body) =>
            User(http, state).DecsPassword == body["decsPassword"]?.ToString()
                ? Results.Json(new { type = "Success", data = new { encryptedPassword = Encrypt(state, CurrentUser.Of(http), body["decsPassword"].ToString()) } })
                : Results.Json(new { type = "Error", message = "Invalid DECS password." }));
        api.MapPost("/decs/decrypt", (HttpContext http, ServerState state, [FromBody] JsonObject body) =>
            Decrypt(state, CurrentUser.Of(http), body["encodedDecsPassword"]?.ToString()) is string password
                ? Results.Json(new { type = "Success", data = new { password } })
                : Results.Json(new { type = "Error", message = "The DECS password cannot be decrypted." }));

        api.MapPost("/synchronization", (HttpContext http, ServerState state, [FromBody] JsonObject body) => Synchronize(http, state, body));

        api.MapGet("/userprofile/details", (HttpContext http, ServerState state) =>
        {
            UserRecord user = User(http, state);
            JsonObject details = (JsonObject)user.Profile.DeepClone();
            details["employeeNumber"] = user.EmployeeNumber;
            return Results.Json(details);
        });
        api.MapGet("/userprofile/isbetauser", (HttpContext http, ServerState state) => Results.Json(User(http, state).IsBetaUser));

        api.MapPost("/incidents/acknowledge", (HttpContext http, ServerState state, int incidentId) =>
            state.Write(data =>
            {
                if (!data.Api["incidents"]?.AsArray().Any(incident => incident["id"]?.GetValue<int>() == incidentId) ?? true)
                {
                    return Results.NotFound();
                }
                List<TableRow> acknowledged = data.RecordsOf("incidentAcknowledgements");
                if (!acknowledged.Any(row => row.Owner == CurrentUser.Of(http) && row.Item["incidentId"]?.GetValue<int>() == incidentId))
                {
                    acknowledged.Add(new TableRow { Owner = CurrentUser.Of(http), Item = new JsonObject { ["incidentId"] = incidentId } });
                }
                return Results.Ok();
            }));
    }

    /// <summary>The user of the bearer token; one the token names but the state doesn't know has no rights.</summary>
    private static UserRecord User(HttpContext http, ServerState state) =>
        state.Read(data => data.FindUser(CurrentUser.Of(http))) ?? new UserRecord { EmployeeNumber = CurrentUser.Of(http) };

    /// <summary>The applications the user may use: the enabled ones, and those in beta testing for a beta user.</summary>
    private static List<JsonNode> Applications(HttpContext http, ServerState state)
    {
        bool betaUser = User(http, state).IsBetaUser;
        return state.Read(data => (data.Api["applications"]?.AsArray() ?? [])
            .Where(application => Is(application, "isEnabled") || (Is(application, "isInBetaTesting") && betaUser))
            .Select(application => application.DeepClone())
            .ToList());
    }

    /// <summary>Creates or updates the device installation of the user by its id.</summary>
    private static IResult SaveInstallation(HttpContext http, ServerState state, JsonObject body, bool online)
    {
        string id = body["installationId"]?.ToString();
        if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(body["platform"]?.ToString()) || string.IsNullOrEmpty(body["pushChannel"]?.ToString()))
        {
            return Results.BadRequest("installationId, platform and pushChannel are required.");
        }
        return state.Write(data =>
        {
            List<TableRow> installations = data.RecordsOf("installations");
            installations.RemoveAll(row => row.Item["installationId"]?.ToString() == id);
            JsonObject item = (JsonObject)body.DeepClone();
            item[online ? "becameOnlineAt" : "updatedAt"] = DateTimeOffset.UtcNow;
            installations.Add(new TableRow { Owner = CurrentUser.Of(http), Item = item });
            return Results.Ok();
        });
    }

    /// <summary>Keeps what the client reports (a log entry, a received push), with the time it came.</summary>
    private static IResult Keep(HttpContext http, ServerState state, string kind, JsonObject body) =>
        state.Write(data =>
        {
            JsonObject item = (JsonObject)body.DeepClone();
            item["receivedAt"] = DateTimeOffset.UtcNow;
            data.RecordsOf(kind).Add(new TableRow { Owner = CurrentUser.Of(http), Item = item });
            return Results.Ok();
        });

    private static bool IsSupported(ServerState state, Version version) =>
        state.Read(data => ParseVersion(data.Api["supportedVersion"]?["minimum"]?.ToString())) is not Version minimum || version >= minimum;

    private static Version ParseVersion(string text) => Version.TryParse(text, out Version version) ? version : null;

    private static List<(Version Version, JsonNode Note)> ReleaseNotes(ServerState state) =>
        state.Read(data => (data.Api["releaseNotes"]?.AsArray() ?? [])
            .Select(note => (ParseVersion(note["version"]?.ToString()), note.DeepClone()))
            .Where(note => note.Item1 != null)
            .ToList());

    /// <summary>
    /// Marks read, unread or deleted the user's notifications that the parameters select: the ids
    /// when given, else those matching every filter (important, flagged, unread, date, any category).
    /// </summary>
    private static IResult BulkUpdate(HttpContext http, ServerState state, JsonObject body)
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        DateTimeOffset today = new(now.Date, TimeSpan.Zero);
        (DateTimeOffset From, DateTimeOffset To)? range = body["dateFilter"]?.ToString() switch
        {
            null or "AnyTime" => null,
            "Today" => (today, today.AddDays(1).AddTicks(-1)),
            "ThisWeek" => (today.AddDays(-(int)today.DayOfWeek), today.AddDays(7 - (int)today.DayOfWeek).AddTicks(-1)),
            "ThisMonth" => (today.AddDays(1 - today.Day), today.AddDays(1 - today.Day).AddMonths(1).AddTicks(-1)),
            "Last6Months" => (now.AddMonths(-6), now),
            _ => (DateTimeOffset.MaxValue, DateTimeOffset.MinValue),
        };
        string action = body["bulkAction"]?.ToString();
        if (range?.From == DateTimeOffset.MaxValue || action is not ("MarkAsRead" or "MarkAsUnread" or "Delete"))
        {
            return Results.BadRequest("Unknown dateFilter or bulkAction.");
        }
        HashSet<string> ids = body["ids"]?.AsArray().Select(id => id?.ToString()).ToHashSet();
        HashSet<string> categories = body["categories"]?.AsArray().Select(id => id?.ToString()).ToHashSet() ?? [];

        bool Selected(JsonObject item)
        {
            if (ids != null)
            {
                return ids.Contains(item["id"]?.ToString());
            }
            DateTimeOffset received = DateTimeOffset.Parse(item["whenReceived"]?.ToString() ?? DateTimeOffset.MinValue.ToString("o"), CultureInfo.InvariantCulture);
            return (!Is(body, "important") || item["priority"]?.ToString() is "1" or "High")
                && (!Is(body, "flagged") || Is(item, "isFlagged"))
                && (!Is(body, "unread") || !Is(item, "isRead"))
                && (range == null || (received >= range.Value.From && received <= range.Value.To))
                && (categories.Count == 0 || categories.Contains(item["notificationCategoryId"]?.ToString()));
        }

        return state.Write(data =>
        {
            foreach (TableRow row in TableRoutes.Rows(data, "notifications").Where(row => row.Owner == CurrentUser.Of(http) && !Is(row.Item, "deleted") && Selected(row.Item)))
            {
                JsonObject item = (JsonObject)row.Item.DeepClone();
                if (action != "Delete")
                {
                    item["isRead"] = action == "MarkAsRead";
                }
                row.Item = TableRoutes.Stamp(data, item, item["id"].ToString(), deleted: action == "Delete");
            }
            return Results.Ok();
        });
    }

    /// <summary>
    /// Asks the user's other devices to synchronize: a silent push with the action, kept for each
    /// installation of the user other than the one that asks.
    /// </summary>
    private static IResult Synchronize(HttpContext http, ServerState state, JsonObject body)
    {
        string sender = http.Request.Headers["X-ZUMO-INSTALLATION-ID"];
        return state.Write(data =>
        {
            foreach (TableRow installation in data.RecordsOf("installations").Where(row => row.Owner == CurrentUser.Of(http) && row.Item["installationId"]?.ToString() != sender).ToList())
            {
                data.RecordsOf("synchronizations").Add(new TableRow
                {
                    Owner = installation.Owner,
                    Item = new JsonObject { ["installationId"] = installation.Item["installationId"]?.DeepClone(), ["action"] = body["action"]?.DeepClone(), ["requestedAt"] = DateTimeOffset.UtcNow },
                });
            }
            return Results.Ok();
        });
    }

    private static bool Is(JsonNode item, string flag) => item?[flag] is JsonValue value && value.TryGetValue(out bool set) && set;

    /// <summary>The DECS password encrypted for the user (AES-GCM with a key derived from the server's key).</summary>
    private static string Encrypt(ServerState state, string user, string password)
    {
        byte[] nonce = RandomNumberGenerator.GetBytes(AesGcm.NonceByteSizes.MaxSize);
        byte[] plain = Encoding.UTF8.GetBytes(password);
        byte[] cipher = new byte[plain.Length];
        byte[] tag = new byte[AesGcm.TagByteSizes.MaxSize];
        using var aes = new AesGcm(DecsKey(state), tag.Length);
        aes.Encrypt(nonce, plain, cipher, tag, Encoding.UTF8.GetBytes(user));
        return Convert.ToBase64String([.. nonce, .. tag, .. cipher]);
    }

    /// <summary>The password that Encrypt gave for the same user; null for anything else.</summary>
    private static string Decrypt(ServerState state, string user, string encrypted)
    {
        try
        {
            byte[] data = Convert.FromBase64String(encrypted ?? "");
            int nonce = AesGcm.NonceByteSizes.MaxSize, tag = AesGcm.TagByteSizes.MaxSize;
            byte[] plain = new byte[data.Length - nonce - tag];
            using var aes = new AesGcm(DecsKey(state), tag);
            aes.Decrypt(data[..nonce], data[(nonce + tag)..], data[nonce..(nonce + tag)], plain, Encoding.UTF8.GetBytes(user));
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException or OverflowException or ArgumentException)
        {
            return null;
        }
    }

    private static byte[] DecsKey(ServerState state) => HKDF.DeriveKey(HashAlgorithmName.SHA256, Tokens.Key(state), 32, info: Encoding.UTF8.GetBytes("decs"));
}
