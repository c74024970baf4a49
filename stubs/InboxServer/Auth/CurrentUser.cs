// Stand-in for the app's back ends: who a request comes from, read from its bearer token.
using InboxServer.State;

namespace InboxServer.Auth;

public static class CurrentUser
{
    /// <summary>The claim that names the user (the employee id the app reads from the same token).</summary>
    public const string UserIdClaim = "apaempid";

    /// <summary>
    /// The user named by the request's bearer token, a JWT that this server issued (Tokens) and
    /// that has not expired; null without one.
    /// </summary>
    public static string Of(HttpContext http)
    {
        string header = http.Request.Headers.Authorization;
        if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return Tokens.Read(http.RequestServices.GetRequiredService<ServerState>(), header["Bearer ".Length..].Trim())?[UserIdClaim]?.ToString();
    }

    /// <summary>Answers 401 to requests of a group that come without a user.</summary>
    public static RouteGroupBuilder RequireUser(this RouteGroupBuilder group) =>
        group.AddEndpointFilter(async (context, next) => Of(context.HttpContext) == null ? Results.Unauthorized() : await next(context));
}
