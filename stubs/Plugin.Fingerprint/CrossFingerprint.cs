// Stand-in for Plugin.Fingerprint (not served): the entry point and a stand-in device whose
// enrolment and answer at the prompt are its own settings, so a run can try every outcome.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint;

public static class CrossFingerprint
{
    private static Func<object> _activityResolver;

    /// <summary>
    /// The stand-in device; set its properties to choose what the prompt answers.
    /// </summary>
    public static FingerprintDevice Device { get; } = new();

    public static IFingerprint Current => Device;

    /// <summary>
    /// The activity the prompt is shown over.
    /// </summary>
    public static object CurrentActivity => _activityResolver?.Invoke();

    public static void SetCurrentActivityResolver(Func<object> resolver) => _activityResolver = resolver;
}

/// <summary>
/// A phone's biometric hardware: what is enrolled and what the person at the prompt does.
/// </summary>
public class FingerprintDevice : IFingerprint
{
    /// <summary>
    /// A fingerprint or face is enrolled.
    /// </summary>
    public bool IsBiometricEnrolled { get; set; } = true;

    /// <summary>
    /// The phone has a screen-lock PIN, pattern or password.
    /// </summary>
    public bool HasDeviceCredential { get; set; } = true;

    /// <summary>
    /// What the person does at the next prompts.
    /// </summary>
    public FingerprintAuthenticationResultStatus Answer { get; set; } = FingerprintAuthenticationResultStatus.Succeeded;

    /// <summary>
    /// The last prompt shown, or null.
    /// </summary>
    public AuthenticationRequestConfiguration LastRequest { get; private set; }

    public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
    {
        return Task.FromResult(IsBiometricEnrolled || (allowAlternativeAuthentication && HasDeviceCredential));
    }

    public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
    {
        if (!await IsAvailableAsync(authRequestConfig.AllowAlternativeAuthentication))
        {
            return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "No biometric or device credential is enrolled." };
        }

        LastRequest = authRequestConfig;
        var status = cancellationToken.IsCancellationRequested ? FingerprintAuthenticationResultStatus.Canceled : Answer;
        return new FingerprintAuthenticationResult
        {
            Status = status,
            ErrorMessage = status == FingerprintAuthenticationResultStatus.Succeeded ? null : $"Authentication {status}."
        };
    }
}
