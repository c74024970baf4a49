// Stand-in for the app's back ends: the ADFS endpoints that MSAL's username/password sign-in
// (WithAdfsAuthority) and the UI's TokenService call: the WebFinger authority check, and
// {authority}/oauth2/token with the password and refresh-token grants. Tokens carry the claims the
// app reads: apaempid, winaccountname, given_name, family_name, upn.
using System.Buffers.Text;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;

namespace InboxServer.Routes;

public static class AdfsRoutes
{
    public const string TrustedRealm = "http://schemas.microsoft.com/rel/trusted-realm";

    /// <summary>The lifetime of the access and id tokens, as ADFS's default.</summary>
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    public static void MapAdfsRoutes(this IEndpointRouteBuilder app)
    {
        // MSAL checks an ADFS authority by asking its host whether it is a trusted realm.
        app.MapGet("/.well-known/webfinger", (HttpContext http, string resource) =>
            resource == $"https://{http.Request.Host}"
                ? Results.Json(new { subject = resource, links = new[] { new { rel = TrustedRealm, href = resource } } })
                : Results.NotFound());

        app.MapPost("/adfs/oauth2/token", Token);
    }

    /// <summary>
    /// A socket listening on 127.0.0.1:443, as its handle, or null where the port can't be had.
    /// MSAL asks https://{host}/.well-known/webfinger whatever port the authority names, so the
    /// server answers there too. Every stand-in may listen on it at once (SO_REUSEPORT): each gives
    /// the same answer, made from the request's host alone.
    /// </summary>
    public static ulong? WebFingerSocket()
    {
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            socket.SetRawSocketOption(SOL_SOCKET, SO_REUSEPORT, BitConverter.GetBytes(1));
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 443));
            socket.Listen();
        }
        catch (SocketException ex)
        {
            Console.Error.WriteLine($"No sign-in: MSAL's authority check needs 127.0.0.1:443 ({ex.Message}).");
            socket.Dispose();
            return null;
        }
        ulong handle = (ulong)socket.Handle;
        // Kestrel owns the handle from here and closes it; this object must not.
        socket.SafeHandle.SetHandleAsInvalid();
        return handle;
    }

    private const int SOL_SOCKET = 1;
    private const int SO_REUSEPORT = 15;

    private static async Task<IResult> Token(HttpContext http, ServerState state)
    {
        IFormCollection form = await http.Request.ReadFormAsync();
        string clientId = ClientId(http, form);
        switch (form["grant_type"].ToString())
        {
            case "password":
                UserRecord user = state.Read(data => data.FindUser(EmployeeNumber(form["username"])));
                if (user == null || user.Password != form["password"])
                {
                    return Error("invalid_grant", "MSIS9659: Invalid 'username' or 'password'.");
                }
                string userName = form["username"];
                return Results.Json(Issue(http, state, user, userName, clientId, form["scope"], form["resource"], NewRefreshToken(state, user, userName, clientId)));
            case "refresh_token":
                string refreshToken = form["refresh_token"];
                (UserRecord owner, string ownerName) = state.Read(data => data.RecordsOf("refreshTokens").Find(row => row.Item["token"]?.ToString() == refreshToken && row.Item["clientId"]?.ToString() == clientId) is TableRow row
                    ? (data.FindUser(row.Owner), row.Item["userName"]?.ToString())
                    : (null, null));
                return owner == null
                    ? Error("invalid_grant", "MSIS9615: The refresh token received in 'refresh_token' parameter has expired.")
                    : Results.Json(Issue(http, state, owner, ownerName, clientId, form["scope"], form["resource"], refreshToken));
            default:
                return Error("unsupported_grant_type", $"MSIS9612: The grant type '{form["grant_type"]}' is not supported.");
        }
    }

    /// <summary>
    /// The token response: an access token for the resource asked for (the client itself when
    /// none), and with the openid scope an id token for the client.
    /// </summary>
    private static JsonObject Issue(HttpContext http, ServerState state, UserRecord user, string userName, string clientId, string scope, string resource, string refreshToken)
    {
        JsonObject claims = UserClaims(http, user, userName);
        claims["aud"] = string.IsNullOrEmpty(resource) ? $"microsoft:identityserver:{clientId}" : resource;
        claims["appid"] = clientId;
        claims["scp"] = scope ?? "openid";
        JsonObject response = TokenResponse(state, claims, resource);
        response["refresh_token"] = refreshToken;
        if (scope?.Split(' ').Contains("openid") == true)
        {
            JsonObject idClaims = UserClaims(http, user, userName);
            idClaims["aud"] = clientId;
            response["id_token"] = Tokens.Issue(state, idClaims, TokenLifetime);
            response["scope"] = scope;
        }
        return response;
    }

    /// <summary>An access token with the given claims, as an OAuth token response.</summary>
    public static JsonObject TokenResponse(ServerState state, JsonObject claims, string resource)
    {
        var response = new JsonObject
        {
            ["access_token"] = Tokens.Issue(state, claims, TokenLifetime),
            ["token_type"] = "bearer",
            ["expires_in"] = (long)TokenLifetime.TotalSeconds,
        };
        if (!string.IsNullOrEmpty(resource))
        {
            response["resource"] = resource;
        }
        return response;
    }

    /// <summary>The claims that name the user, in every token the server issues; upn is the sign-in name.</summary>
    public static JsonObject UserClaims(HttpContext http, UserRecord user, string userName) => new()
    {
        ["iss"] = $"https://{http.Request.Host}/adfs",
        ["sub"] = user.EmployeeNumber,
        [CurrentUser.UserIdClaim] = user.EmployeeNumber,
        ["winaccountname"] = user.AccountName,
        ["unique_name"] = user.AccountName,
        ["upn"] = userName,
        ["given_name"] = user.GivenName,
        ["family_name"] = user.FamilyName,
    };

    /// <summary>
    /// The client's id: in the form, or as the user of a Basic authorization header (as
    /// IdentityModel, which the UI's TokenService uses, sends it).
    /// </summary>
    public static string ClientId(HttpContext http, IFormCollection form)
    {
        string header = http.Request.Headers.Authorization;
        return form.ContainsKey("client_id") || header?.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) != true
            ? form["client_id"]
            : Uri.UnescapeDataString(Encoding.UTF8.GetString(Convert.FromBase64String(header["Basic ".Length..].Trim())).Split(':')[0]);
    }

    /// <summary>The employee number of a sign-in name: "12345@domain" or "12345".</summary>
    public static string EmployeeNumber(string userName) => userName?.Split('@')[0].Trim();

    /// <summary>A new refresh token for the user and client, kept so a later refresh finds the user.</summary>
    private static string NewRefreshToken(ServerState state, UserRecord user, string userName, string clientId)
    {
        string token = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
        state.Write(data =>
        {
            data.RecordsOf("refreshTokens").Add(new TableRow { Owner = user.EmployeeNumber, Item = new JsonObject { ["token"] = token, ["clientId"] = clientId, ["userName"] = userName } });
            return token;
        });
        return token;
    }

    public static IResult Error(string error, string description) =>
        Results.Json(new { error, error_description = description }, statusCode: StatusCodes.Status400BadRequest);
}
