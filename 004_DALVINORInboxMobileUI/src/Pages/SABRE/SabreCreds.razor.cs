/*
 * Lets the user enter and save a SABRE password, then leaves the page. On init it loads the stored
 * password from the view model, which sets the baseline for unsaved-change tracking and decides
 * whether the save button starts enabled. Saving also runs when a SaveChangesBeforeLeavingMessage
 * arrives. A save with a validation error opens an error dialog and keeps the user on the page. A
 * successful save either opens a pending SABRE-related route or goes back, through MAUI or browser
 * history. Dispose removes the message registration.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.Pages.SABRE;

public partial class SabreCreds : IDisposable
{
    /// <summary>
    /// SVG path markup passed to the success snackbar as its icon.
    /// </summary>
    private const string CheckCircleIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>";

    [Parameter] public bool NavigateToMauiPageOnBackClick { get; set; }

    [Inject] private ISnackbar SnackBar { get; set; } = null!;

    [Inject] private SabreCredsViewModel ViewModel { get; set; } = null!;

    [Inject] private MainLayoutViewModel MainLayoutViewModel { get; set; } = null!;

    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;

    [Inject] private IWebsiteExternalLinksPagesFactory PagesFactory { get; set; } = null!;

    [Inject] private IDispatchKeyEventService DispatchKeyEventService { get; set; } = null!;

    [Inject] public IMainPageNavigationWrapper MainPageNavigationWrapper { get; set; } = null!;

    [Inject] private NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IPreferencesService PreferencesService { get; set;} = null!;

    private CustomizedMudSnackbar _customizedMudSnackBar = new();

    private bool _isSaveButtonDisabled;

    private bool _isErrorDialogShown;

    private string? _sabrePassword;

    private bool _disposed;

    private bool _loading;

    private string _initialSabrePassword = null!;

    protected override void OnInitialized()
    {
        // Started without await, so OnInitialized returns before the account loads; the method
        // re-renders itself through InvokeAsync once the password arrives.
        InitializeSavedSabrePasswordAsync();

        // Lets other parts of the app trigger a save before navigating away; Dispose undoes this
        // registration.
        WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, async (r, m) =>
        {
            await SaveSabreCredsAsync();
        });

        MainLayoutViewModel.NavigateToMauiPageOnBackClick = NavigateToMauiPageOnBackClick;
    }

    private async Task InitializeSavedSabrePasswordAsync()
    {
        _sabrePassword = (await ViewModel.GetUserAccountAsync()).DecsPassword;

        // The save button is enabled only when a stored password already exists.
        _isSaveButtonDisabled = string.IsNullOrEmpty(_sabrePassword);

        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        // Baseline for OnPasswordChanged; a null stored password becomes an empty string so
        // comparisons stay string-to-string.
        _initialSabrePassword = _sabrePassword ?? string.Empty;

        await InvokeAsync(StateHasChanged);
    }

    private async Task SaveSabreCredsAsync()
    {
        _customizedMudSnackBar.Hide();

        _isSaveButtonDisabled = true;
        _loading = true;

        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;

        await ViewModel.SaveSabreCreds(_sabrePassword!);

        _loading = false;

        _isSaveButtonDisabled = false;

        SystemUtilities.Vibrate();

        // On a validation error the save button stays disabled; OnPasswordChanged re-enables it
        // once the user types a non-empty password.
        if (!string.IsNullOrEmpty(ViewModel.ValidationErrorMessage))
        {
            _isErrorDialogShown = true;

            _isSaveButtonDisabled = true;

            return;
        }

        _customizedMudSnackBar = _customizedMudSnackBar.CreateSuccessSnackBar(
            SnackBar, "SABRE password verified and setup completed!"
            );

        MainLayoutViewModel.IsSabrePasswordSaved = true;
        
        PreferencesService?.SetToDefault("hasSABREAccount", true);
        _customizedMudSnackBar.Show(Severity.Success, CheckCircleIcon);

        // A pending SABRE-related route takes priority over going back; clearing it afterwards
        // means it is opened only once.
        if (!string.IsNullOrEmpty(MainLayoutViewModel.SabreRelatedAppRoute))
        {
            MainLayoutViewModel.CurrentPageRoute = MainLayoutViewModel.SabreRelatedAppRoute;
            MainLayoutViewModel.CurrentPageName = ApplicationRoutes.GetNameByRoute(MainLayoutViewModel.SabreRelatedAppRoute);

            await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<WebsitesPage>(MainLayoutViewModel.SabreRelatedAppRoute));

            MainLayoutViewModel.SabreRelatedAppRoute = string.Empty;

            return;
        }

        await OnReturnBackPageClickedAsync();
    }

    private void OnPasswordChanged(string password)
    {
        // Assigning the same value to the field and the button state keeps them in step; for
        // example, an empty entry disables saving.
        _isSaveButtonDisabled = string.IsNullOrEmpty(password);
        _sabrePassword = password;

        // With an initial value "abc", typing "abcd" marks changes as unsaved, and deleting back
        // to "abc" marks them as saved again.
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = _initialSabrePassword == _sabrePassword;
        MainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = true;
        StateHasChanged();
    }

    private void OnDialogClosedClicked()
    {
        _isErrorDialogShown = false;
        StateHasChanged();
    }

    private async Task OnReturnBackPageClickedAsync()
    {
        // Back is ignored while a save is in progress, so navigation cannot interrupt
        // SaveSabreCredsAsync.
        if (_loading)
        {
            return;
        }

        // The status-bar message carries the negation of the wizard flag, and the flag is then
        // reset so later visits start clear.
        WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(!MainLayoutViewModel.IsNavigatedFromWizard));
        MainLayoutViewModel.IsNavigatedFromWizard = false;

        await GoBackBasedOnOpeningPlaceAsync();
    }

    private async Task GoBackBasedOnOpeningPlaceAsync()
    {
        // Pages opened from MAUI go back through the key-event service; otherwise the browser
        // history is used.
        if (NavigateToMauiPageOnBackClick)
        {
            await DispatchKeyEventService.GoBackAsync(NavigationManager);

            return;
        }

        await JsRuntime.InvokeVoidAsync("history.back");
    }

    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The _disposed guard means repeated Dispose calls unregister the message handler only once.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);
            }

            _disposed = true;
        }
    }
}
