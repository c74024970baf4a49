/*
 * Backs the settings screen. It exposes fixed section and button labels as observable properties
 * and mirrors the "isBioEnabled" and "hasRESAccount" flags kept in preferences. It also forwards
 * the notifications toggle to the push notification settings service. The constructor subscribes
 * to that service's update event so the bound toggle refreshes when the service reports a change,
 * and Dispose removes that subscription. Changing IsBiometricEnabled writes the preference at once
 * and either raises OnShowHideSnackBar or opens the confirmation popup, so the constructor closes
 * the popups after loading the stored values.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class SettingsViewModel : ViewModelBase, IDisposable
{
    private readonly IDataSyncClient _dataSyncClient;
    private readonly IAppSettingsHelper _settingsHelper;
    private readonly IPreferencesService _preferencesService;
    private readonly IPushNotificationSettingsService _pushNotificationSettingsService;

    /// <summary>
    /// Guards Dispose so the event unsubscription runs only once.
    /// </summary>
    private bool _disposed;
    private bool _isBiometricEnabled = false;

    [ObservableProperty]
    private string? _managePushNotifications = "NOTIFICATIONS";

    [ObservableProperty]
    private string? _managePushButtonText = "Manage notifications";

    [ObservableProperty]
    private string? _inAppNotifications = "IN-APP NOTIFICATIONS";

    [ObservableProperty]
    private string? _manageCategoriesButtonText = "Manage categories";

    [ObservableProperty]
    private string? _managePrioritiesButtonText = "Manage priorities";

    [ObservableProperty]
    private string? _appearance = "APPEARANCE";

    [ObservableProperty]
    private string? _manageThemeButtonText = "Theme";

    [ObservableProperty]
    private string? _manageFontSizesButtonText = "Text and icon sizes";

    [ObservableProperty]
    private string? _manageAuthenticationText = "AUTHENTICATION";

    [ObservableProperty]
    private string? _manageAuthAllowBioText = "Allow biometry";

    [ObservableProperty]
    private string? _manageAuthSetupBioText = "Setup biometry";

    /// <summary>
    /// Set to true by the IsBiometricEnabled setter whenever biometry is switched off.
    /// </summary>
    [ObservableProperty]
    private bool _isConfirmationPopupVisible;

    [ObservableProperty]
    private bool _isResPasswordSetupConfirmationPopupVisible;

    [ObservableProperty]
    private bool _hasResAccount;

    /// <summary>
    /// Invoked with true when biometry is switched on; no handler is attached within this class.
    /// </summary>
    public event Action<bool>? OnShowHideSnackBar;

    public bool IsBiometricEnabled
    {
        get => _isBiometricEnabled;
        // Runs on every assignment, including the constructor's load. SetProperty notifies only
        // when the value changes, but the preference write and the snackbar or popup branch run
        // even when the value is unchanged.
        set
        {
            SetProperty(ref _isBiometricEnabled, value);
            if (value == true)
            {
                _preferencesService.SetToDefault<bool>("isBioEnabled", true);
                OnShowHideSnackBar?.Invoke(true);
            }
            else
            {
                _preferencesService.SetToDefault<bool>("isBioEnabled", false);
                IsConfirmationPopupVisible = true;
            }
        }
    }
    /// <summary>
    /// Has no backing field: reads and writes go straight to the service, so bindings learn of
    /// changes from HandlePushNotificationsAllowedUpdated, not from this setter.
    /// </summary>
    public bool IsNotificationsEnabled
    {
        get => _pushNotificationSettingsService.IsAppNotificationsAllowed;
        set => _pushNotificationSettingsService.IsAppNotificationsAllowed = value;
    }
    public bool AllowedToShowDeviceSettings
    {
        get => _pushNotificationSettingsService.AllowedToShowDeviceSettings;
        set => _pushNotificationSettingsService.AllowedToShowDeviceSettings = value;
    }

    public SettingsViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper,
        IPreferencesService preferencesService,
        IDataSyncClient dataSyncClient,
        IApplicationLifeCycleState applicationLifeCycleState,
        ILogger logger,
        IAppSettingsHelper settingsHelper,
        IUserConfigurationService userConfigurationService,
        IPushNotificationSettingsService pushNotificationSettingsService)
        : base(
            mainPageNavigationWrapper,
            dataSyncClient,
            preferencesService,
            applicationLifeCycleState,
            logger,
            userConfigurationService)
    {
        _dataSyncClient = dataSyncClient;
        _preferencesService = preferencesService;
        _settingsHelper = settingsHelper;
        _pushNotificationSettingsService = pushNotificationSettingsService;

        // The service keeps a reference to this instance through this handler until Dispose
        // removes it.
        _pushNotificationSettingsService.OnAppNotificationsAllowedUpdated += HandlePushNotificationsAllowedUpdated;

        // Assigning through the property runs its setter. A stored false sets
        // IsConfirmationPopupVisible to true, and a stored true invokes the snackbar event, which
        // can have no subscribers yet at this point.
        IsBiometricEnabled = _preferencesService.GetFromDefault<bool>("isBioEnabled", false);
        HasResAccount = _preferencesService.GetFromDefault<bool>("hasRESAccount", false);
        // Must come after the biometry load, which may have just opened the confirmation popup, so
        // the screen starts with both popups closed.
        IsConfirmationPopupVisible = false;
        IsResPasswordSetupConfirmationPopupVisible = false;
    }

    /// <summary>
    /// Re-reads the stored flag, updates the bound property and returns the value, for callers that
    /// need what the preference holds now rather than what was read at construction.
    /// </summary>
    public bool InvalidateRESAccountState()
    {
        HasResAccount = _preferencesService.GetFromDefault<bool>("hasRESAccount", false);
        return HasResAccount;
    }

    /// <summary>
    /// The pull is awaited first so the configuration read afterwards reflects the completed pull;
    /// the result is then handed to the base class's SetUserAppPreferences.
    /// </summary>
    public async Task RefreshUserConfigurationAsync()
    {
        await _dataSyncClient.PullUserConfigurationAsync();
        DataSyncUserConfigurationDto activeUserConfig = await _dataSyncClient.GetCurrentUserConfigurationAsync();
        SetUserAppPreferences(activeUserConfig);
    }

    public void NavigateToPhoneSettings()
    {
        _settingsHelper?.OpenPhoneSettings();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Raises PropertyChanged for IsNotificationsEnabled by hand because its value lives in the
    /// service. When the service also allows it, the handler opens the app's settings page and
    /// vibrates the device.
    /// </summary>
    private void HandlePushNotificationsAllowedUpdated()
    {
        OnPropertyChanged(nameof(IsNotificationsEnabled));
        if (AllowedToShowDeviceSettings)
        {
            _settingsHelper.OpenAppSettings();
            SystemUtilities.Vibrate();
        }
    }

    /// <summary>
    /// With disposing true the event handler is detached; _disposed makes repeat calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                _pushNotificationSettingsService.OnAppNotificationsAllowedUpdated -= HandlePushNotificationsAllowedUpdated;
            }

            _disposed = true;
        }
    }
}
