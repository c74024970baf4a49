/*
 * Lets the user pick the app's text and icon size on a three-step slider and keeps that choice in
 * the shared MainLayoutViewModel configuration. Each slider move casts the position to
 * ApplicationFontSizes, updates the save-button state against the size seen on entry, and hands
 * the configuration to SetUserAppPreferences at once. With IsAutoSave on, every move also pulls,
 * edits and pushes the user configuration through the data sync client. With it off, that sync
 * waits for the external save event, and the back event restores the font size captured at
 * initialization. Subscriptions made in OnInitialized are undone in Dispose under the same
 * IsAutoSave condition.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;

/// <inheritdoc cref="IDisposable"/>
/// <summary>
/// This class is used to select the font size of the app.
/// It shows a slider with three options: TINY, SMALL, and LARGE.
/// The options are displayed based on the enum value of ApplicationFontSizes.
/// </summary>
public class SelectAppFontSize : ComponentBase, IDisposable
{
    #region Public Props

    /// <summary>
    /// True syncs on every slider move; false waits for the external save and back events. It is
    /// read in both OnInitialized and Dispose, so it must keep the same value between them for the
    /// subscriptions and removals to match.
    /// </summary>
    [Parameter] public bool IsAutoSave { get; set; } = true;

    #endregion

    #region Injected Props

    [Inject] private IComponentsCommunicationService ComponentsCommunicationService { get; set; }
    [Inject] private IDataSyncClient DataSyncClient { get; set; }
    [Inject] private MainLayoutViewModel ViewModel { get; set; }
    [Inject] private ILogger Logger { get; set; }

    #endregion

    #region Class Variables

    /// <summary>
    /// Shared by every UpdateUserConfigurationAsync call so that one sync runs at a time for this
    /// component.
    /// </summary>
    private readonly SemaphoreLocker _semaphoreLocker = new();
    private bool _disposed;
    private const string SELECT_FONT_SIZE_TEXT = "Select the text and icon sizes: ";
    private bool _activeDarkMode;
    /// <summary>
    /// The size when the page opened; comparing it with _activeFontSize decides whether the save
    /// button is enabled.
    /// </summary>
    private ApplicationFontSizes _initialFontSize;
    private ApplicationFontSizes _activeFontSize;
    private int _pushNotification;
    private UserConfiguration _temporarySavedUserConfiguration;
    /// <summary>
    /// The handlers are kept in fields because a lambda is a new delegate each time it is created,
    /// and only the same instance can be removed from the event in Dispose.
    /// </summary>
    private EventHandler? _saveButtonClickedEventHandler;
    private EventHandler? _backButtonClickedEventHandler;

    #endregion

    #region IDisposable Implementation

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls a no-op, so the handlers are removed only once.
        if (!_disposed)
        {
            if (disposing)
            {
                // Mirrors the condition in OnInitialized: in auto-save mode nothing was
                // subscribed, so there is nothing to remove.
                if (!IsAutoSave)
                {
                    ComponentsCommunicationService.OnSaveButtonClicked -= _saveButtonClickedEventHandler;
                    ComponentsCommunicationService.OnBackButtonClicked -= _backButtonClickedEventHandler;
                }

                // Unregister from messages
                WeakReferenceMessenger.Default.Unregister<UserConfigurationUpdatedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<ApplicationFontSizeChangedMessage>(this);
            }

            _disposed = true;
        }
    }

    #endregion

    #region Overridden Methods

    protected override void OnInitialized()
    {
        // Initialize local state from the current configuration
        _activeFontSize = ViewModel.UserApplicationConfiguration.FontSize;
        // The save button starts disabled because nothing has changed yet.
        ViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        _initialFontSize = _activeFontSize;

        GetThemeModeAndPushNotification();

        // A snapshot of the configuration on entry; RevertChanges applies it to restore the font
        // size when the user backs out.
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
        // Subscribe to the external save button if not auto-saving
        if (!IsAutoSave)
        {
            // The save event runs the sync through an async lambda that nobody awaits; errors are
            // caught inside UpdateUserConfigurationAsync.
            _saveButtonClickedEventHandler = async (_, _) => await UpdateUserConfigurationAsync();
            ComponentsCommunicationService.OnSaveButtonClicked += _saveButtonClickedEventHandler;
            _backButtonClickedEventHandler = RevertChanges;
            ComponentsCommunicationService.OnBackButtonClicked += _backButtonClickedEventHandler;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "slider-container");

        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h5);
        builder.AddComponentParameter(4, "id", "select-size-text");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(6, SELECT_FONT_SIZE_TEXT);
            content.AddContent(7, " ");
            // Renders the enum value as text, so the heading follows the slider position.
            content.AddContent(8, _activeFontSize);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudSlider<int>>(9);
        // The slider works on integers 0 to 2 in steps of 1. The enum is cast to int here and back
        // in OnChangeFontSize, so positions map straight to the enum's underlying values 0, 1 and
        // 2.
        builder.AddComponentParameter(10, "Value", (int)_activeFontSize);
        builder.AddComponentParameter(11, "Max", 2);
        builder.AddComponentParameter(12, "Min", 0);
        builder.AddComponentParameter(13, "Step", 1);
        builder.AddComponentParameter(14, "Variant", Variant.Filled);
        builder.AddComponentParameter(15, "ValueChanged",
            EventCallback.Factory.Create<int>(this, sizeValue => OnChangeFontSize(sizeValue)));
        builder.AddComponentParameter(16, "id", "slider");
        builder.CloseComponent();

        builder.CloseElement();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Example: opening at position 0 and moving to 2 sets SettingsNotChanged to false; moving back
    /// to 0 sets it to true again, so the save button reflects only the net change.
    /// </summary>
    private async Task OnChangeFontSize(int fontSize)
    {
        // Update active font size and apply changes
        _activeFontSize = (ApplicationFontSizes)fontSize;

        // Disable save button if the font size is the same as before
        ViewModel.UnSavedSettingsChanges.SettingsNotChanged = _initialFontSize == _activeFontSize;
        ViewModel.UnSavedSettingsChanges.IsBlazorPage = true;
        ViewModel.UserApplicationConfiguration.FontSize = _activeFontSize;
        // The shared configuration is updated and passed to SetUserAppPreferences immediately,
        // whether or not auto-save is on; in manual mode only the data sync waits for the save
        // event.
        ViewModel.SetUserAppPreferences(ViewModel.UserApplicationConfiguration);

        // Sync Preference changes with other devices
        if (IsAutoSave)
        {
            await UpdateUserConfigurationAsync();
        }
    }

    /// <summary>
    /// Reloads ViewModel.UserApplicationConfiguration from preferences, then copies its dark-mode
    /// flag and push setting into fields.
    /// </summary>
    private void GetThemeModeAndPushNotification()
    {
        ViewModel.SetUserConfigurationFromPreferences();
        _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
        _pushNotification = (int) ViewModel.UserApplicationConfiguration.PushNotificationSettings;
    }

    /// <summary>
    /// Pulls the server copy first, so only FontSize is overwritten and the pulled configuration's
    /// other settings are pushed back unchanged.
    /// </summary>
    private async Task UpdateUserConfigurationAsync()
    {
        try
        {
            ApplicationFontSizes? sentFontSize;
            // A size set while a sync runs is skipped by the locker, so the sync repeats until the
            // size it sent is the current one.
            do
            {
                sentFontSize = null;
                await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
                {
                    // Run in background using Task.Run with async lambda
                    await Task.Run(async () =>
                    {
                        // Pull the latest user configuration before updating it
                        await DataSyncClient.PullUserConfigurationAsync();
                        var currentUserConfigurationDto =
                            await DataSyncClient.GetCurrentUserConfigurationAsync();
                        // With no current configuration, sentFontSize stays null and the loop ends
                        // without pushing. It also stays null when the locker skips the call.
                        if (currentUserConfigurationDto == null) return;
                        // Example: a sync sends 1, and while it pushes, the slider moves to 2 and
                        // that call is skipped. Because 1 differs from 2, the loop runs again and
                        // sends 2.
                        sentFontSize = _activeFontSize;
                        currentUserConfigurationDto.FontSize = sentFontSize.Value;
                        await DataSyncClient.UpdateConfigurationForCurrentUserAsync(currentUserConfigurationDto);
                        await DataSyncClient.PushUserConfigurationAsync();
                        // The pushed values are applied locally only when no newer size has
                        // arrived, so an older sync that finishes late cannot overwrite the user's
                        // latest choice.
                        if (sentFontSize == _activeFontSize)
                            ViewModel.SetUserAppPreferences(currentUserConfigurationDto);
                    });
                });
            } while (sentFontSize != null && sentFontSize != _activeFontSize);
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so neither the slider callback nor the save event
            // sees them, and the loop stops.
            Logger.LogError(e, "Error updating user configuration.", "UpdateUserConfigurationAsync");
        }
    }

    /// <summary>
    /// Copies the current IsDark and Theme into the snapshot before applying it. This restores the
    /// entry font size and the other captured values while keeping the theme as it is now.
    /// </summary>
    private void RevertChanges(object? sender, EventArgs eventArgs)
    {
        _temporarySavedUserConfiguration.IsDark = ViewModel.UserApplicationConfiguration.IsDark;
        _temporarySavedUserConfiguration.Theme = ViewModel.UserApplicationConfiguration.Theme;
        ViewModel.SetUserAppPreferences(_temporarySavedUserConfiguration);
    }

    #endregion
}
