/*
 * Drives the app update dialog. The dialog is shown when the app version is reported unsupported,
 * either through the messenger or through SetAppSupportedFlag. The title, description and cancel
 * button are then filled from the stored "forcedUpdatedDate". Before that date the dialog offers a
 * delay with a countdown; on or after it, or when no date is stored, only the update prompt
 * remains. Dispose unregisters from the messenger.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.IdentityModel.Tokens;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class UpdateDialogViewModel : ObservableObject , IDisposable
{
    private readonly IApplicationVersionOperations _applicationVersionOperations;
    private readonly IUserConfigurationService _userConfigurationService;
    private readonly IPreferencesService _preferencesService;
  
    [ObservableProperty]
    private bool _isUpdateAppDialogShown;

    [ObservableProperty]
    private string? _updateDialogDescription = string.Empty;

    [ObservableProperty]
    private string? _updateDialogTitleText = string.Empty;

    [ObservableProperty]
    private string? _updateDialogCancelText = string.Empty;

    [ObservableProperty]
    private bool _updateDialogCancelVisibility;

    [ObservableProperty]
    private bool _isDarkTheme;

    private bool _disposed;

    public UpdateDialogViewModel(IPreferencesService preferencesService, IUserConfigurationService userConfigurationService,
        IApplicationVersionOperations applicationVersionOperations)
    {
        _applicationVersionOperations = applicationVersionOperations;
        _userConfigurationService = userConfigurationService;
        _preferencesService = preferencesService;
        // WeakReferenceMessenger holds this recipient weakly; Dispose still unregisters so a
        // disposed instance stops reacting to the message.
        WeakReferenceMessenger.Default.Register<AppVersionCompatabilityVerificationCompletedMessage>(this, (_, m) =>
        {
            IsUpdateAppDialogShown = !m.IsCurrentAppVersionSupported;
            UpdateDialogProperties();
        });
    }

    public async Task OpenApplicationInStoreAsync()
    {
        await _applicationVersionOperations.OpenApplicationInStore();
    }

    /// <summary>
    /// Has the same effect as the message handler, but also records the flag on the version
    /// operations service.
    /// </summary>
    public void SetAppSupportedFlag(bool isAppSupported)
    {
        _applicationVersionOperations.IsApplicationVersionSupported = isAppSupported;
        IsUpdateAppDialogShown = !isAppSupported;
        UpdateDialogProperties();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<AppVersionCompatabilityVerificationCompletedMessage>(this);
            }

            _disposed = true;
        }
    }

    private void UpdateDialogProperties()
    {
        // The theme is re-read from the local configuration on every refresh of the dialog text.
        IsDarkTheme = _userConfigurationService.GetConfigurationFromLocalStore().IsDark;

        var currentDateTime = DateTime.UtcNow;
        // Falls back to DateTime.MinValue when nothing is stored, which sends the method to the
        // mandatory branch because UtcNow is later.
        var updateDialogDateTime = _preferencesService.GetFromDefault<DateTime>("forcedUpdatedDate", DateTime.MinValue);

        // DateTime.CompareTo returns -1, 0 or 1, so "< 1" means now is on or before the stored
        // deadline and the countdown branch applies.
        if (currentDateTime.CompareTo(updateDialogDateTime) < 1)
        {
            var difference = updateDialogDateTime - currentDateTime;
            // Example: with 0 days, 0 hours and 45 minutes left, hoursValue is empty and
            // minutesValue is "45 minutes", so the description reads "An update will be required
            // in 45 minutes."
            var hoursValue = difference.Hours <= 1 ? difference.Hours > 0 ? $"{difference.Hours} hour" : string.Empty : $"{difference.Hours} hours";
            var minutesValue = difference.Minutes <= 1 ? difference.Minutes >= 0 ? $"{difference.Minutes} minute" : string.Empty : $"{difference.Minutes} minutes";

            // Example: with 2 days, 5 hours and 30 minutes left, this reads "An update will be
            // required in 2 days, 5 hours."; minutes are left out once a day or more remains.
            if (difference.Days > 0)
                UpdateDialogDescription = $"An update will be required in {difference.Days}{(difference.Days == 1 ? " day" : " days")}{(hoursValue.IsNullOrEmpty() ? "" : ", " + hoursValue)}.";
            else
                UpdateDialogDescription = "An update will be required in " + (hoursValue.IsNullOrEmpty() ? "" : hoursValue + ", ") + minutesValue + ".";
            UpdateDialogTitleText = "New App Version Available";
            
            UpdateDialogCancelVisibility = true;
            UpdateDialogCancelText = "Delay Update";
            return;
        }
        
        // The deadline has passed or no date is stored: the cancel button is hidden and its text
        // cleared.
        UpdateDialogTitleText = "Update Required";
        UpdateDialogDescription = "To continue, please tap 'Update Now.'";
        UpdateDialogCancelVisibility = false;
        UpdateDialogCancelText = string.Empty;
    }
}
