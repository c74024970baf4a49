// Stand-in for the app's back ends: TASC's self-issued token endpoints that the UI's TokenService
// calls with the user's ADFS token as bearer and the Sabre (DECS) or RES credentials as a password
// grant: /tokenDecs and /tokenRes.
using System.Text.Json.Nodes;
using InboxServer.Auth;
using InboxServer.State;

namespace InboxServer.Routes;

public static class TascRoutes
{
    public static void MapTascRoutes(this IEndpointRouteBuilder app)
    {
        RouteGroupBuilder tasc = app.MapGroup("").RequireUser();
        tasc.MapPost("/tokenDecs", (HttpContext http, ServerState state) => Token(http, state, user => user.DecsPassword));
        tasc.MapPost("/tokenRes", (HttpContext http, ServerState state) => Token(http, state, user => user.ResPassword));
    }

    /// <summary>
    /// A token for the resource asked for when the user id is the bearer's own and the password is
    /// the user's password of that system; invalid_grant otherwise.
    /// </summary>
    private static async Task<IResult> Token(HttpContext http, ServerState state, Func<UserRecord, string> password)
    {
        IFormCollection form = await http.Request.ReadFormAsync();
        string employeeNumber = CurrentUser.Of(http);
        UserRecord user = state.Read(data => data.FindUser(employeeNumber));
        if (user == null || AdfsRoutes.EmployeeNumber(form["username"]) != employeeNumber || password(user) != form["password"])
        {
            return AdfsRoutes.Error("invalid_grant", "Invalid user id or password.");
        }
        JsonObject claims = AdfsRoutes.UserClaims(http, user, form["username"]);
        claims["aud"] = form["resource"].ToString();
        return Results.Json(AdfsRoutes.TokenResponse(state, claims, form["resource"]));
    }
}
