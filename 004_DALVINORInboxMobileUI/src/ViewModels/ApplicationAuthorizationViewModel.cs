/*
 * Holds the app-lock settings (PIN code, biometry or none, plus a delay) and keeps them as JSON in
 * preferences under one key. The constructor loads any saved settings, and each change writes them
 * back through StoreOptions. PIN checks compare hashes from HashHelper and count down the
 * remaining attempts. When the attempts run out, the settings are wiped and a logout navigation
 * message is sent through the weak-reference messenger. IsAuthorizationRequired decides whether
 * the lock is needed by comparing the minutes since the app was last closed with the chosen delay.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using IdentityModel;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public class ApplicationAuthorizationViewModel
    {
        private readonly IPreferencesService _preferencesService;
        private readonly IWeakReferenceMessengerWrapper _weakReferenceMessenger;
        private readonly ILogger _logger;
        private readonly SettingsViewModel _settingsViewModel;
        private readonly IBiometricAuthenticationService _biometricAuthenticationService;

        public AuthenticationOptions? Options { get; private set; }

        /// <summary>
        /// Uses the singular for one or fewer attempts: 1 gives "You have 1 attempt left", 3 gives
        /// "3 attempts". With no Options the count prints empty and the plural is used, since a
        /// comparison with null is false.
        /// </summary>
        public string UnsuccessfulLoginText =>
            $"You have {Options?.RemainingLoginAttempts} {(Options?.RemainingLoginAttempts <= 1 ? "attempt" : "attempts")} left, after that you will be logged out";

        /// <summary>
        /// Uses the enum's integer value as the minute count, the same value
        /// IsAuthorizationRequired compares against.
        /// </summary>
        public string GetOptionText(AuthenticationCheckDelay delay) => $"{(int)delay} minutes";

        public bool ShouldBeRedirectedAfterUnsuccessfulAuthorization { get; set; }

        public ApplicationAuthorizationViewModel(
            IPreferencesService preferencesService,
            IWeakReferenceMessengerWrapper weakReferenceMessenger,
            ILogger logger,
            SettingsViewModel settingsViewModel,
            IBiometricAuthenticationService biometricAuthenticationService)
        {
            _preferencesService = preferencesService;
            _weakReferenceMessenger = weakReferenceMessenger;
            _logger = logger;
            _settingsViewModel = settingsViewModel;
            _biometricAuthenticationService = biometricAuthenticationService;

            // Loading here means Options reflects the stored settings as soon as the view model
            // exists.
            ReadOptionsFromStore();
        }

        public async Task SetAuthorizationOptionsAsync(AuthenticationType type, AuthenticationCheckDelay delay, string pinCode)
        {
            Options ??= new AuthenticationOptions();

            Options.Type = type;
            Options.Delay = delay;

            // A PinCode choice with a blank PIN leaves any existing hash in place, so only the
            // type and delay change.
            if (type == AuthenticationType.PinCode && !string.IsNullOrWhiteSpace(pinCode))
            {
                try
                {
                    Options.PinCodeHash = HashHelper.ComputeHash(pinCode);
                }
                catch (Exception error)
                {
                    // On a hashing failure the previous hash is kept, and the options are still
                    // stored below.
                    _logger.LogError(error, "Error while computing hash for new PIN.", nameof(SetAuthorizationOptionsAsync));
                }
            }
            else if (type == AuthenticationType.Biometry)
            {
                var isBiometricAvailable = await _biometricAuthenticationService.IsBiometricAvailableAsync();

                // The Biometry type is kept and stored even when biometrics are unavailable; the
                // user is only sent to the phone settings.
                if (!isBiometricAvailable)
                {
                    _settingsViewModel.NavigateToPhoneSettings();
                }
            }
            else if (type == AuthenticationType.None)
            {
                Options.PinCodeHash = null;
            }

            StoreOptions();
        }

        public async Task<PinCodeCheckResult> VerifyEnteredPinCodeAsync(string enteredPinCode)
        {
            var enteredPinCodeHash = string.Empty;

            try
            {
                enteredPinCodeHash = HashHelper.ComputeHash(enteredPinCode);
            }
            catch (Exception error)
            {
                _logger.LogError(error, "Error while computing hash during PIN verification.", nameof(VerifyEnteredPinCodeAsync));
                return PinCodeCheckResult.LoginFailure;
            }

            // The check is plain hash equality, so the stored hash and the entered one must both
            // come from HashHelper.ComputeHash.
            if (enteredPinCodeHash == Options?.PinCodeHash)
            {
                Options.RemainingLoginAttempts = 5;

                StoreOptions();

                return PinCodeCheckResult.LoginSuccess;
            }

            // Starting from 5, five wrong PINs in a row count down 4, 3, 2, 1, 0, and the fifth
            // returns Logout. A correct PIN in between resets the count to 5.
            Options.RemainingLoginAttempts--;

            StoreOptions();

            if (Options.RemainingLoginAttempts == 0)
            {
                ResetPinCode();

                return PinCodeCheckResult.Logout;
            }

            return PinCodeCheckResult.LoginFailure;
        }

        public bool IsAuthorizationRequired()
        {
            if (Options is null || Options.Type is AuthenticationType.None)
            {
                return false;
            }

            // If no close time was ever saved, DateTime.MinValue makes the elapsed time huge, so
            // the lock is required.
            var lastTimeApplicationWasClosed = _preferencesService.GetFromDefault("lastTimeApplicationWasClosed", DateTime.MinValue);

            var timeSinceLastTimeAppWasClosedInMinutes = (DateTime.Now - lastTimeApplicationWasClosed).TotalMinutes;

            // Example: with a delay worth 5 and the app closed 3 minutes ago, 3 >= 5 is false, so
            // no lock is needed.
            return timeSinceLastTimeAppWasClosedInMinutes >= (int)Options.Delay;
        }

        public bool IsBiometryEnabled()
        {
            return GetAuthenticationType() == AuthenticationType.Biometry;
        }

        public bool IsPinCodeEnabled()
        {
            return GetAuthenticationType() == AuthenticationType.PinCode;
        }

        private AuthenticationType GetAuthenticationType()
        {
            return Options?.Type ?? AuthenticationType.None;
        }

        public void ResetPinCode()
        {
            ClearOptions();

            ShouldBeRedirectedAfterUnsuccessfulAuthorization = true;

            _weakReferenceMessenger.SendMessage(new NavigationRouteMessage(new NavMenuItemDetails
            {
                Title = "Log Out",
                Route = "/logout"
            }));
        }

        public void ClearOptions()
        {
            Options = null;

            // An empty string is stored rather than removing the key. ReadOptionsFromStore skips
            // blank values, so the next load starts with no options.
            _preferencesService.SetToDefault("authenticationOptionsKey", string.Empty);
        }

        private void ReadOptionsFromStore()
        {
            var optionsJson = _preferencesService.GetFromDefault("authenticationOptionsKey", string.Empty);

            if (!string.IsNullOrWhiteSpace(optionsJson))
            {
                try
                {
                    Options = JsonConvert.DeserializeObject<AuthenticationOptions>(optionsJson);
                }
                catch (Exception error)
                {
                    // A corrupt value is logged and Options stays null, which every check here
                    // treats as no authentication.
                    _logger.LogError(error, "Error while deserializing authorization options from preferences.", nameof(ReadOptionsFromStore));
                }
            }
        }

        private void StoreOptions()
        {
            _preferencesService.SetToDefault("authenticationOptionsKey", JsonConvert.SerializeObject(Options));
        }
    }
}
