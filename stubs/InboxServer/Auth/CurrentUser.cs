// Stand-in for the app's back ends: who a request comes from, read from its bearer token.
using System.Buffers.Text;
using System.Text.Json.Nodes;

namespace InboxServer.Auth;

public static class CurrentUser
{
    /// <summary>The claim that names the user (the employee id the app reads from the same token).</summary>
    public const string UserIdClaim = "apaempid";

    /// <summary>
    /// The user named by the request's bearer token, a JWT; null without one. The signature is
    /// not checked here.
    /// </summary>
    public static string Of(HttpContext http)
    {
        string header = http.Request.Headers.Authorization;
        if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        string[] parts = header["Bearer ".Length..].Trim().Split('.');
        try
        {
            return parts.Length > 1 ? JsonNode.Parse(Base64Url.DecodeFromChars(parts[1]))?[UserIdClaim]?.ToString() : null;
        }
        catch (Exception ex) when (ex is FormatException or System.Text.Json.JsonException)
        {
            return null;
        }
    }

    /// <summary>Answers 401 to requests of a group that come without a user.</summary>
    public static RouteGroupBuilder RequireUser(this RouteGroupBuilder group) =>
        group.AddEndpointFilter(async (context, next) => Of(context.HttpContext) == null ? Results.Unauthorized() : await next(context));
}
