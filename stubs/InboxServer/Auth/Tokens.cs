// Stand-in for the app's back ends: the JWTs the ADFS and TASC stand-ins issue, signed with the
// server's key (HS256), and the check that a bearer token is one of them and still good.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using InboxServer.State;

namespace InboxServer.Auth;

public static class Tokens
{
    /// <summary>The server's signing key, made and stored on first use.</summary>
    public static byte[] Key(ServerState state) =>
        Convert.FromBase64String(state.Read(data => data.SigningKey) ?? state.Write(data => data.SigningKey ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(32))));

    /// <summary>A signed JWT with the given claims, issued now and good for the given time.</summary>
    public static string Issue(ServerState state, JsonObject claims, TimeSpan lifetime)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        JsonObject payload = (JsonObject)claims.DeepClone();
        payload["iat"] = now;
        payload["nbf"] = now;
        payload["exp"] = now + (long)lifetime.TotalSeconds;
        string signed = $"{Part(new JsonObject { ["typ"] = "JWT", ["alg"] = "HS256" })}.{Part(payload)}";
        return $"{signed}.{Base64Url.EncodeToString(HMACSHA256.HashData(Key(state), Encoding.ASCII.GetBytes(signed)))}";
    }

    /// <summary>The claims of a token this server signed that has not expired; null for any other.</summary>
    public static JsonObject Read(ServerState state, string token)
    {
        string[] parts = token?.Split('.') ?? [];
        if (parts.Length != 3)
        {
            return null;
        }
        try
        {
            byte[] expected = HMACSHA256.HashData(Key(state), Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}"));
            if (!CryptographicOperations.FixedTimeEquals(expected, Base64Url.DecodeFromChars(parts[2])))
            {
                return null;
            }
            JsonObject claims = JsonNode.Parse(Base64Url.DecodeFromChars(parts[1])) as JsonObject;
            return claims?["exp"]?.GetValue<long>() > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? claims : null;
        }
        catch (Exception ex) when (ex is FormatException or System.Text.Json.JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    private static string Part(JsonObject json) => Base64Url.EncodeToString(Encoding.UTF8.GetBytes(json.ToJsonString()));
}
