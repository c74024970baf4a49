// Stand-in for the app's back ends: TASC's self-issued token endpoints that the UI's TokenService
// calls, /tokenDecs and /tokenRes: password grants with the user's Sabre (DECS) or RES credentials.
// Like the ADFS token endpoint they take credentials, not a bearer token (IdentityModel sends the
// client id as a Basic authorization header in place of the bearer the TokenService sets).
using System.Text.Json.Nodes;
using InboxServer.State;

namespace InboxServer.Routes;

public static class TascRoutes
{
    public static void MapTascRoutes(this IEndpointRouteBuilder app)
    {
        app.MapPost("/tokenDecs", (HttpContext http, ServerState state) => Token(http, state, user => user.DecsPassword));
        app.MapPost("/tokenRes", (HttpContext http, ServerState state) => Token(http, state, user => user.ResPassword));
    }

    /// <summary>
    /// A token for the resource asked for when the password is the user's password of that
    /// system; otherwise invalid_grant, with no description (the app's TokenInfo carries the
    /// description in place of the error when there is one, and tells a changed password by
    /// "invalid_grant").
    /// </summary>
    private static async Task<IResult> Token(HttpContext http, ServerState state, Func<UserRecord, string> password)
    {
        IFormCollection form = await http.Request.ReadFormAsync();
        UserRecord user = state.Read(data => data.FindUser(AdfsRoutes.EmployeeNumber(form["username"])));
        if (form["grant_type"] != "password" || user == null || password(user) != form["password"])
        {
            return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);
        }
        JsonObject claims = AdfsRoutes.UserClaims(http, user, form["username"]);
        claims["aud"] = form["resource"].ToString();
        claims["appid"] = AdfsRoutes.ClientId(http, form);
        return Results.Json(AdfsRoutes.TokenResponse(state, claims, form["resource"]));
    }
}
