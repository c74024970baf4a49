// Stand-in for Plugin.Fingerprint (not served): the abstractions the app's biometric service
// calls, written from BiometricAuthenticationService.
namespace Plugin.Fingerprint.Abstractions;

/// <summary>
/// The device's biometric prompt.
/// </summary>
public interface IFingerprint
{
    /// <summary>
    /// True when a biometric is enrolled, or, with <paramref name="allowAlternativeAuthentication"/>,
    /// when the device has a screen-lock credential instead.
    /// </summary>
    Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

    /// <summary>
    /// Shows the prompt and completes with what the person did at it.
    /// </summary>
    Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
}

/// <summary>
/// What the prompt shows and allows.
/// </summary>
public class AuthenticationRequestConfiguration
{
    public AuthenticationRequestConfiguration(string title, string reason)
    {
        Title = title;
        Reason = reason;
    }

    public string Title { get; }
    public string Reason { get; }
    public string FallbackTitle { get; set; }
    public bool AllowAlternativeAuthentication { get; set; }
}

public class FingerprintAuthenticationResult
{
    public FingerprintAuthenticationResultStatus Status { get; set; }
    public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
    public string ErrorMessage { get; set; }
}

public enum FingerprintAuthenticationResultStatus
{
    Unknown,
    Succeeded,
    FallbackRequested,
    Failed,
    Canceled,
    TooManyAttempts,
    NotAvailable,
    Denied
}
