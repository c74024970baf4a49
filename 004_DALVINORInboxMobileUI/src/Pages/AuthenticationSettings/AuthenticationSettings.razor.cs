/*
 * Backs the /auth-settings page. It loads the stored authentication type and check delay into an
 * AuthenticationSettingsFormModel and keeps a baseline copy of both. It then sets the layout's
 * SettingsNotChanged flag whenever the form differs from that baseline or a valid new PIN is
 * entered. Saving stores the choice through ApplicationAuthorizationViewModel, writes two
 * preference flags and steps back in browser history. The same save also runs when a
 * SaveChangesBeforeLeavingMessage arrives, and that subscription lasts from initialisation until
 * Dispose.
 */
using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Services;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.Components;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.JSInterop;
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using DALVINOR.Inbox.Mobile.UI.Shared;
using Microsoft.AspNetCore.Components.Web;
using System.Security.Cryptography;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using Plugin.Fingerprint.Abstractions;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings;

[Route("/auth-settings")]
public partial class AuthenticationSettings : IDisposable
{
    private bool _disposed = false;

    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    private ApplicationAuthorizationViewModel ApplicationAuthorizationViewModel { get; set; } = null!;

    [Inject]
    private IPreferencesService PreferencesService { get; set; } = null!;

    public bool IsTouched { get; set; } = false;

    private AuthenticationType _initialAuthenticationType;
    private AuthenticationCheckDelay _initialAuthenticationCheckDelay;

    private bool IsPinCodeInputsValid { get; set; } = false;

    public readonly AuthenticationSettingsFormModel FormModel = new();

    protected async override Task OnInitializedAsync()
    {
        // Without stored options the form starts with no authentication and the default
        // delay. Setting the type here only seeds the switch flags; it neither vibrates nor raises
        // the change event.
        FormModel.AuthenticationType = ApplicationAuthorizationViewModel.Options?.Type ?? AuthenticationType.None;
        FormModel.AuthenticationCheckDelay = ApplicationAuthorizationViewModel.Options?.Delay ?? AuthorizationConstants.DEFAULT_AUTHORIZATION_CHECK_DELAY;

        // The page starts with no unsaved changes. The delay assignment above raises the form
        // event, but nothing is subscribed to it yet.
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;

        // The baseline is taken after seeding, so the change handler compares against the values
        // as loaded.
        _initialAuthenticationType = FormModel.AuthenticationType;
        _initialAuthenticationCheckDelay = FormModel.AuthenticationCheckDelay;

        // Subscribing only after seeding keeps the seeding setters from marking the page as
        // changed.
        FormModel.OnAuthenticationSettingsChanged += FormModel_OnAuthenticationSettingsChanged;

        // The messenger holds this page only weakly as recipient, and Dispose removes the
        // registration.
        WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, async (_, _) =>
        {
            await SaveAuthSettings();
        });
    }

    private void FormModel_OnAuthenticationSettingsChanged()
    {
        // For example, if the page loads with PinCode and the user switches to biometry, the flag
        // becomes false. Switching back to PIN with the same delay sets it to true again.
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = _initialAuthenticationType == FormModel.AuthenticationType &&
            _initialAuthenticationCheckDelay == FormModel.AuthenticationCheckDelay ? true : false;
        MainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = true;
    }

    public async Task SaveAuthSettings()
    {
        // The flag is cleared before the awaited save, so it already reads unchanged while the
        // options are stored and the page navigates away.
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;

        await ApplicationAuthorizationViewModel.SetAuthorizationOptionsAsync(FormModel.AuthenticationType,
            FormModel.AuthenticationCheckDelay, FormModel.PinCode);

        // These two booleans are stored apart from the authorization options under their own keys.
        PreferencesService.Set("isBioEnabled", FormModel.IsBiometricEnabled);
        PreferencesService.Set("isPinCodeEnabled", FormModel.IsPinCodeEnabled);

        // Navigation goes back through the JS history API. This also runs when the save is
        // triggered by the leaving message.
        await JsRuntime.InvokeVoidAsync("history.back");
    }

    /// <summary>
    /// Starts false, so Save stays disabled until the PIN inputs group reports valid. A new PIN,
    /// entered and confirmed, is a change to save even where type and delay stay as loaded.
    /// </summary>
    private void HandleChangingValidStatus(bool e)
    {
        IsPinCodeInputsValid = e;

        // An invalid report leaves the flag as it was; only a valid PIN with the PIN switch on
        // marks the page changed.
        if (e && FormModel.IsPinCodeEnabled)
        {
            MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = false;
            MainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Guards against repeated Dispose calls, so unregistering happens once.
        if (_disposed)
            return;

        if (disposing)
        {
            // Dispose mananged resources.
            WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);
        }

        _disposed = true;
    }
}
