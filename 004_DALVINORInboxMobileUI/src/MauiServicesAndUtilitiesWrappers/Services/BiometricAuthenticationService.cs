/*
 * Wraps the Plugin.Fingerprint API to run a biometric login prompt and translate its outcome into
 * the app's own BiometricAuthenticationResult enum. AuthenticateAsync checks availability first.
 * When biometrics are unavailable it opens the phone settings and reports NotAvailable. Otherwise
 * it shows a prompt that allows alternative authentication and maps the plugin status through a
 * fixed lookup table. Errors during the availability check are logged and treated as unavailable.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class BiometricAuthenticationService : IBiometricAuthenticationService
{
	private readonly IAppSettingsHelper _appSettingsHelper;
	private readonly ILogger _logger;

	/// <summary>
	/// Maps each plugin status to the app enum one-to-one; a status missing from this table yields
	/// the app enum's default value.
	/// </summary>
	private readonly Dictionary<FingerprintAuthenticationResultStatus, BiometricAuthenticationResult> _authResultMappings = new()
	{
		{ FingerprintAuthenticationResultStatus.Unknown, BiometricAuthenticationResult.Unknown },
		{ FingerprintAuthenticationResultStatus.Succeeded, BiometricAuthenticationResult.Succeeded },
		{ FingerprintAuthenticationResultStatus.FallbackRequested, BiometricAuthenticationResult.FallbackRequested },
		{ FingerprintAuthenticationResultStatus.Failed, BiometricAuthenticationResult.Failed },
		{ FingerprintAuthenticationResultStatus.Canceled, BiometricAuthenticationResult.Canceled },
		{ FingerprintAuthenticationResultStatus.TooManyAttempts, BiometricAuthenticationResult.TooManyAttempts },
		{ FingerprintAuthenticationResultStatus.NotAvailable, BiometricAuthenticationResult.NotAvailable },
		{ FingerprintAuthenticationResultStatus.Denied, BiometricAuthenticationResult.Denied }
	};

	public BiometricAuthenticationService(IAppSettingsHelper appSettingsHelper, ILogger logger)
	{
		_appSettingsHelper = appSettingsHelper;
		_logger = logger;
	}

	public async Task<BiometricAuthenticationResult> AuthenticateAsync()
	{
		if (await IsBiometricAvailableAsync())
		{
			// The two strings are the dialog title and reason text; FallbackTitle labels the
			// fallback button.
			var request = new AuthenticationRequestConfiguration("Login using biometrics", "Confirm login with your biometrics")
			{
				FallbackTitle = "Use Password",
				AllowAlternativeAuthentication = true
			};

			var authenticationResult = await CrossFingerprint.Current.AuthenticateAsync(request);
						
			BiometricAuthenticationResult result = default;
			// The bool from TryGetValue is ignored, so an unmapped status leaves result at
			// default(BiometricAuthenticationResult).
			_authResultMappings.TryGetValue(authenticationResult.Status, out result);
			
			return result;
		}

		// The null-conditional call simply skips opening settings when no helper was injected.
		_appSettingsHelper?.OpenPhoneSettings();
		return BiometricAuthenticationResult.NotAvailable;
	}

	public async Task<bool> IsBiometricAvailableAsync()
	{
		try
		{
			// Uses the same alternative-authentication flag as the prompt, so the check and the
			// prompt agree.
			var result = await CrossFingerprint.Current.IsAvailableAsync(allowAlternativeAuthentication: true);
			return result;
		}
		catch (Exception ex)
		{
			// Returning false sends AuthenticateAsync down the open-settings path instead of
			// throwing.
			_logger.LogError(ex, "Error while checking if biometric is enabled on device", nameof(IsBiometricAvailableAsync));

			return false;
		}
	}
}
