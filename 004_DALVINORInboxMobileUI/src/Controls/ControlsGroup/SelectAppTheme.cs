/*
 * Shows a radio group for Auto, Light and Dark themes and writes the choice into the injected
 * ViewModelBase configuration. Setting RadioOption, whether from the radio group or from
 * InitializeAppConfiguration, starts OnChangeTheme on a background task. OnChangeTheme maps the
 * choice onto Theme, IsDark and IsAutoThemeEnabled, updates MainLayoutViewModel's unsaved-changes
 * flags and hands the configuration to SetUserAppPreferences. With IsAutoSave on, each change is
 * saved at once through SaveUserAppPreferencesAsync under a semaphore. With it off, saving waits
 * for the external save event, and the back event restores a snapshot taken in OnInitialized.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;

/// <summary>
/// This class handles the app themes such as: Device, Light, Dark
/// </summary>
public class SelectAppTheme : ComponentBase, IDisposable
{
    #region Injected Props

    /// <summary>
    /// The three view models have separate roles: MainLayoutViewModel holds the unsaved-changes
    /// flags, ViewModel holds and saves the configuration, and ManageApplicationThemeViewModel
    /// carries the busy flag.
    /// </summary>
    [Inject] private MainLayoutViewModel MainLayoutViewModel { get; set; }
    [Inject] private IMainPageNavigationWrapper MainPageNavigationWrapper { get; set; }
    [Inject] private IComponentsCommunicationService ComponentsCommunicationService { get; set; }
    [Inject] private IDataSyncClient DataSyncClient { get; set; }
    [Inject] private ILogger Logger { get; set; }
    [Inject] private ViewModelBase ViewModel { get; set; }
    [Inject] private ManageApplicationThemeViewModel ManageApplicationThemeViewModel { get; set; }

    #endregion

    #region Public Props

    /// <summary>
    /// The heading prefix; the current choice is appended after a space.
    /// </summary>
    [Parameter] public string SelectThemeText { get; set; } = "Select the theme: ";

    [Parameter] public bool IsAutoSave { get; set; } = true;

    #endregion

    #region Variable Definitions

    /// <summary>
    /// Shared by every UpdateUserConfigurationAsync call, so saves triggered by rapid changes do
    /// not overlap.
    /// </summary>
    private readonly SemaphoreLocker _semaphoreLocker = new();
    private const string AUTO_THEME_TEXT = "Auto";
    private const string LIGHT_THEME_TEXT = "Light theme";
    private const string DARK_THEME_TEXT = "Dark theme";

    private UserConfiguration _temporarySavedUserConfiguration;

    /// <summary>
    /// Every assignment, even of the same value, starts OnChangeTheme without awaiting it. The
    /// setter returns at once and the theme work finishes later on a pool thread, so callers cannot
    /// assume the theme is applied when the setter returns.
    /// </summary>
    public ApplicationTheme RadioOption
    {
        get => _radioOption;
        set
        {
            _radioOption = value;

            // Can't run async event handler on UI thread, so running it in the background.
            Task.Run(async () =>
            {
                await OnChangeTheme();
            });
        }
    }

    private bool _disposed;

    /// <summary>
    /// The theme shown when the page opened; OnChangeTheme compares against it to decide whether
    /// the save button is enabled.
    /// </summary>
    private ApplicationTheme _initialApplicationTheme;

    /// <summary>
    /// The backing field; InitializeAppConfiguration writes it directly so the computed value is in
    /// place before the setter runs.
    /// </summary>
    private ApplicationTheme _radioOption;

    #endregion

    #region IDisposable Implementation

    public void Dispose()
    {
        Dispose(true);

        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so the handlers are removed only once.
        if (_disposed) return;

        // Matches the subscribe condition in OnInitialized. Removal works because method-group
        // delegates for the same method and the same instance compare equal.
        if (disposing && !IsAutoSave)
        {
            // Unsubscribe from the save button event
            ComponentsCommunicationService.OnSaveButtonClicked -= SaveButtonClickedEventHandler;
            ComponentsCommunicationService.OnBackButtonClicked -= BackButtonClickedEventHandler;
        }

        _disposed = true;
    }

    #endregion

    #region Overridden Methods

    protected override void OnInitialized()
    {
        // Runs before the snapshot is taken, so ViewModel.UserApplicationConfiguration has already
        // been reloaded from preferences when it is copied.
        InitializeAppConfiguration();

        // A copy of the configuration on entry; BackButtonClickedEventHandler applies it to undo
        // unsaved theme changes.
        _temporarySavedUserConfiguration = new UserConfiguration
        {
            UserId = ViewModel.UserApplicationConfiguration.UserId,
            IsDark = ViewModel.UserApplicationConfiguration.IsDark,
            Theme = ViewModel.UserApplicationConfiguration.Theme,
            FontSize = ViewModel.UserApplicationConfiguration.FontSize,
            PushNotificationSettings = ViewModel.UserApplicationConfiguration.PushNotificationSettings,
            LoggedInFromDalvinorMobile = ViewModel.UserApplicationConfiguration.LoggedInFromDalvinorMobile,
            LoggedInFromSentinel = ViewModel.UserApplicationConfiguration.LoggedInFromSentinel,
            LoggedInFromCommuteInfo = ViewModel.UserApplicationConfiguration.LoggedInFromCommuteInfo,
            IsAutoThemeEnabled = ViewModel.UserApplicationConfiguration.IsAutoThemeEnabled
        };

        // Register to the external save and back buttons if not auto-saving
        if (IsAutoSave)
        {
            return;
        }

        ComponentsCommunicationService.OnSaveButtonClicked += SaveButtonClickedEventHandler;
        ComponentsCommunicationService.OnBackButtonClicked += BackButtonClickedEventHandler;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "theme-container");

        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h5);
        builder.AddComponentParameter(4, "Color", MudBlazor.Color.Secondary);
        builder.AddComponentParameter(5, "id", "select-theme-text");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(7, SelectThemeText);
            content.AddContent(8, " ");
            // The heading shows a short form ("Auto", "Dark" or "Light") rather than the radio
            // labels.
            content.AddContent(9, RadioOption == ApplicationTheme.Auto
                ? AUTO_THEME_TEXT
                : RadioOption == ApplicationTheme.Dark ? "Dark" : "Light");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudRadioGroup<ApplicationTheme>>(10);
        builder.AddComponentParameter(11, "id", "radio-group");
        builder.AddComponentParameter(12, "Value", RadioOption);
        builder.AddComponentParameter(13, "ValueChanged",
            EventCallback.Factory.Create<ApplicationTheme>(this, value => RadioOption = value));
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(group =>
        {
            // Each radio uses five sequence numbers, from its base to base plus 4. The bases 15,
            // 20 and 25 therefore keep every number distinct and stable across renders, which
            // Blazor's diffing needs.
            AddThemeRadio(group, 15, ApplicationTheme.Auto, AUTO_THEME_TEXT);
            AddThemeRadio(group, 20, ApplicationTheme.Light, LIGHT_THEME_TEXT);
            AddThemeRadio(group, 25, ApplicationTheme.Dark, DARK_THEME_TEXT);
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    #endregion

    #region Methods

    /// <summary>
    /// The label fragment starts at 0 because it is a separate RenderFragment with its own sequence
    /// space.
    /// </summary>
    private static void AddThemeRadio(RenderTreeBuilder builder, int sequence, ApplicationTheme theme, string text)
    {
        builder.OpenComponent<MudRadio<ApplicationTheme>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", theme);
        builder.AddComponentParameter(sequence + 2, "Color", MudBlazor.Color.Primary);
        builder.AddComponentParameter(sequence + 3, "UncheckedColor", (MudBlazor.Color?)MudBlazor.Color.Secondary);
        builder.AddAttribute(sequence + 4, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Auto takes precedence over the dark flag: when IsAutoThemeEnabled is true the radio shows
    /// Auto whatever IsDark says; otherwise IsDark picks Dark or Light.
    /// </summary>
    private void InitializeAppConfiguration()
    {
        ViewModel.SetUserConfigurationFromPreferences();

        if (ViewModel.UserApplicationConfiguration.IsAutoThemeEnabled)
            _radioOption = ApplicationTheme.Auto;
        else
            _radioOption = ViewModel.UserApplicationConfiguration.IsDark
                ? ApplicationTheme.Dark
                : ApplicationTheme.Light;

        _initialApplicationTheme = RadioOption;
        // The save button starts disabled. The setter call that follows also leaves it disabled,
        // because RadioOption then equals the initial theme.
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        // The loaded theme is applied (and, when auto-saving, saved) once the initial theme is set.
        RadioOption = _radioOption;
    }

    /// <summary>
    /// Example: opening on Light and picking Dark sets SettingsNotChanged to false and writes Theme
    /// Dark, IsDark true and IsAutoThemeEnabled false. Picking Light again sets SettingsNotChanged
    /// back to true.
    /// </summary>
    private async Task OnChangeTheme()
    {
        // Disable save button if the theme is the same as before
        MainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = _initialApplicationTheme == RadioOption;
        MainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = true;

        switch (RadioOption)
        {
            case ApplicationTheme.Auto:
                // Auto reads the device theme at this moment: a Light device gives Theme Light,
                // and IsDark is true only when the device reports Dark. IsAutoThemeEnabled stays
                // true, so the choice is stored as Auto.
                var systemTheme = MainPageNavigationWrapper.GetCurrentDeviceTheme();

                ViewModel.UserApplicationConfiguration.Theme = systemTheme == AppTheme.Light
                    ? ApplicationTheme.Light
                    : ApplicationTheme.Dark;
                ViewModel.UserApplicationConfiguration.IsDark = systemTheme == AppTheme.Dark;
                ViewModel.UserApplicationConfiguration.IsAutoThemeEnabled = true;
                break;
            case ApplicationTheme.Light:
                ViewModel.UserApplicationConfiguration.IsAutoThemeEnabled = false;
                ViewModel.UserApplicationConfiguration.Theme = ApplicationTheme.Light;
                ViewModel.UserApplicationConfiguration.IsDark = false;
                break;
            case ApplicationTheme.Dark:
                ViewModel.UserApplicationConfiguration.IsAutoThemeEnabled = false;
                ViewModel.UserApplicationConfiguration.Theme = ApplicationTheme.Dark;
                ViewModel.UserApplicationConfiguration.IsDark = true;
                break;
        }

        // The configuration is applied immediately in both modes; only the data-sync save depends
        // on IsAutoSave.
        ViewModel.SetUserAppPreferences(ViewModel.UserApplicationConfiguration);

        // Sync Preference changes with other devices
        if (IsAutoSave)
        {
            await UpdateUserConfigurationAsync();
        }
    }

    /// <summary>
    /// This method calls the SemaphoreLocker to lock the thread and update the user configuration.
    /// It calls the SaveUserAppPreferencesAsync method in the ViewModel to save the user preferences in the DataSync.
    /// </summary>
    private async Task UpdateUserConfigurationAsync()
    {
        try
        {
            // Busy is set before the lock and cleared in finally, so it drops even when the save
            // throws.
            ManageApplicationThemeViewModel.IsBusy = true;
            
            await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
            {
                await ViewModel.SaveUserAppPreferencesAsync();
            });
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so none escapes to callers, including the async
            // void save handler.
            Logger.LogError(e, "Error updating user configuration.", "UpdateUserConfigurationAsync");
        }
        finally
        {
            ManageApplicationThemeViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// If the snapshot had auto theme enabled, its Theme and IsDark are first refreshed from the
    /// device, so the restore matches the device now rather than at entry; otherwise the stored
    /// values are restored as they are. Either way the snapshot object itself is changed.
    /// </summary>
    private void BackButtonClickedEventHandler(object? sender, EventArgs eventArgs)
    {
        // When user cancel changes, we need restore the previous theme based on initial save load
        if (_temporarySavedUserConfiguration.IsAutoThemeEnabled)
        {
            var systemTheme = MainPageNavigationWrapper.GetCurrentDeviceTheme();

            _temporarySavedUserConfiguration.Theme = systemTheme == AppTheme.Light
                ? ApplicationTheme.Light
                : ApplicationTheme.Dark;
            _temporarySavedUserConfiguration.IsDark = systemTheme == AppTheme.Dark;
        }

        ViewModel.SetUserAppPreferences(_temporarySavedUserConfiguration);
    }

    /// <summary>
    /// The async void form is required by the EventHandler signature; UpdateUserConfigurationAsync
    /// catches its own exceptions.
    /// </summary>
    private async void SaveButtonClickedEventHandler(object sender, EventArgs e)
    {
        await UpdateUserConfigurationAsync();
    }

    #endregion
}
