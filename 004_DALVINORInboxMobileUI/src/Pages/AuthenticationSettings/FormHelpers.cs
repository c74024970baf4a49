/*
 * Holds the authentication form's state and the PIN validation rules. The biometry and PIN
 * switches stay mutually exclusive: turning one on turns the other off through its own setter and
 * sets the type. Turning both off sets the type to None, and each switch change raises
 * OnAuthenticationSettingsChanged. The validator returns null for valid input and an error text
 * otherwise.
 */
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings;

public class AuthenticationSettingsFormModel
{
    public bool IsBiometricEnabled
    {
        get { return _isBiometricEnabled; }
        set
        {
            _isBiometricEnabled = value;

            // Turning biometry on also sets the PIN switch to false through its setter. So one tap
            // vibrates twice and raises the change event twice.
            SystemUtilities.Vibrate();

            if (_isBiometricEnabled)
            {
                HandleBiometryEnabling();
            }

            UpdateAuthType();
        }
    }

    public bool IsPinCodeEnabled
    {
        get { return _isPinCodeEnabled; }
        set
        {
            _isPinCodeEnabled = value;

            SystemUtilities.Vibrate();

            if (_isPinCodeEnabled)
            {
                HandlePinCodeEnabling();
            }

            UpdateAuthType();
        }
    }

    public AuthenticationType AuthenticationType
    {
        get { return _authenticationType; }
        set
        {
            // Only the backing flags are touched, so this setter neither vibrates nor raises the
            // event. Assigning None clears neither flag.
            _authenticationType = value;

            if (_authenticationType == AuthenticationType.Biometry)
            {
                _isBiometricEnabled = true;
                return;
            }

            if (_authenticationType == AuthenticationType.PinCode)
            {
                _isPinCodeEnabled = true;
                return;
            }
        }
    }

    public AuthenticationCheckDelay AuthenticationCheckDelay
    {
        get { return _authenticationCheckDelay; }
        set
        {
            _authenticationCheckDelay = value;
            OnAuthenticationSettingsChanged?.Invoke();
        }
    }

    public event Action? OnAuthenticationSettingsChanged;

    private bool _isBiometricEnabled;
    private bool _isPinCodeEnabled;

    private AuthenticationType _authenticationType;
    private AuthenticationCheckDelay _authenticationCheckDelay;

    public string PinCode { get; set; } = string.Empty;
    public string PinCodeConfirmation { get; set; } = string.Empty;

    private void HandleBiometryEnabling()
    {
        IsPinCodeEnabled = false;
        AuthenticationType = AuthenticationType.Biometry;
    }

    private void HandlePinCodeEnabling()
    {
        IsBiometricEnabled = false;
        AuthenticationType = AuthenticationType.PinCode;
    }

    private void UpdateAuthType()
    {
        // When one switch is turned off while the other is still on, the type already set by the
        // other switch is kept.
        if (!_isBiometricEnabled && !_isPinCodeEnabled)
        {
            AuthenticationType = AuthenticationType.None;
        }

        OnAuthenticationSettingsChanged?.Invoke();
    }
}

public static class AuthenticationSettingsFormValidator
{
    public static string? ValidatePinCodeField(string? pinCode)
    {
        // A null PIN makes this comparison false, and the length check below rejects it.
        bool pinCodeContainsNotOnlyNumbers = pinCode?.Count(c => !char.IsDigit(c)) > 0;

        // For example, "1234" passes, while "123", "12345" and "12a4" all return the error text.
        if (pinCode?.Length != 4 || pinCodeContainsNotOnlyNumbers)
        {
            return "Not a valid PIN";
        }

        return null;
    }

    public static string? ValidatePinCodeConfirmationField(string? pinCodeConfirmation, string pinCode)
    {
        // This is exact string equality, so a null confirmation never matches an empty PIN.
        return pinCodeConfirmation == pinCode ? null : "PINs do not match";
    }
}
