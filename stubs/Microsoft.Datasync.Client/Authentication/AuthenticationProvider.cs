// Stand-in for Microsoft.Datasync.Client (not served): the handler that signs every request of
// the client, written from DataSyncClient's calls.
using System.Net.Http;

namespace Microsoft.Datasync.Client.Authentication;

/// <summary>
/// The first handler of the client's HTTP pipeline: it adds the credentials to each request.
/// </summary>
public abstract class AuthenticationProvider : DelegatingHandler
{
}

/// <summary>
/// Asks the given requestor for a token and sends it in the named header. For the
/// "Authorization" header the value is "{authenticationType} {token}", for any other header the
/// token alone. A token is asked for again once it is within two minutes of expiring.
/// </summary>
public class GenericAuthenticationProvider : AuthenticationProvider
{
    private readonly Func<Task<AuthenticationToken>> _requestor;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private AuthenticationToken _current;

    public GenericAuthenticationProvider(Func<Task<AuthenticationToken>> requestor, string headerName = "Authorization", string authenticationType = "Bearer")
    {
        _requestor = requestor ?? throw new ArgumentNullException(nameof(requestor));
        HeaderName = headerName;
        AuthenticationType = authenticationType;
    }

    public string HeaderName { get; }

    public string AuthenticationType { get; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        AuthenticationToken token = await GetTokenAsync();
        request.Headers.Remove(HeaderName);
        request.Headers.TryAddWithoutValidation(HeaderName, HeaderName == "Authorization" ? $"{AuthenticationType} {token.Token}" : token.Token);
        return await base.SendAsync(request, cancellationToken);
    }

    private async Task<AuthenticationToken> GetTokenAsync()
    {
        await _gate.WaitAsync();
        try
        {
            if (_current == null || _current.ExpiresOn < DateTimeOffset.UtcNow.AddMinutes(2))
            {
                _current = await _requestor();
            }
            return _current;
        }
        finally
        {
            _gate.Release();
        }
    }
}

/// <summary>
/// A token as the requestor hands it to the client.
/// </summary>
public sealed class AuthenticationToken
{
    public string DisplayName { get; set; }
    public DateTimeOffset ExpiresOn { get; set; }
    public string Token { get; set; }
    public string UserId { get; set; }
}
