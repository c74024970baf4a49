/*
 * Code-behind for a popup where the user toggles notifications and importance for a category and
 * can apply a sound. Each action is relayed as a messenger message rather than changing settings
 * here. Background tap, back and apply sound each send a disappearing message and clear the
 * vibration flag. The switches vibrate only while that flag is set, and during a drag their colors
 * blend between the view model's on and off colors.
 */
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Pages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.Core.Messages;
using Microsoft.Maui.Controls;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
namespace DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;

public partial class SetupCategoryPopupPage : PopupPage
{
    private readonly IPopupWrapper _popupWrapper;
    private readonly MainLayoutViewModel _viewModel;
    /// <summary>
    /// Starts true and is only ever cleared, by the dismiss handlers; after that, toggles still
    /// send their messages but skip vibration.
    /// </summary>
    private bool _canVibrate = true;

    public SetupCategoryPopupPage(IPopupWrapper popupWrapper, MainLayoutViewModel viewModel)
	{
		InitializeComponent();

        _popupWrapper = popupWrapper;
        _viewModel = viewModel;
    }

    private void SetupCategoryPopupPage_BackgroundClicked(object sender, EventArgs e)
    {
        // Unlike GoBackClicked, this does not call ClosePopupAsync; it only sends the message and
        // stops vibration.
        _canVibrate = false;
        WeakReferenceMessenger.Default.Send(new SetupNotificationsPopupDisappearingMessage());
    }

    private async void GoBackClicked(object sender, EventArgs e)
    {
        _canVibrate = false;

        WeakReferenceMessenger.Default.Send(new SetupNotificationsPopupDisappearingMessage());
        await _popupWrapper.ClosePopupAsync();
    }

    private async void ApplySoundClicked(object sender, EventArgs e)
    {
        await ApplySoundHandler();
    }
    
    private async void ApplySoundTapped(object sender, TappedEventArgs e)
    {
        await ApplySoundHandler();
    }

    /// <summary>
    /// Shared by the button click and the tap gesture.
    /// </summary>
    private async Task ApplySoundHandler()
    {
        _canVibrate = false;

        WeakReferenceMessenger.Default.Send(new SetupNotificationsPopupDisappearingMessage());
        await _popupWrapper.ClosePopupAsync();

        // Runs on a thread-pool task that is not awaited, after the popup is closed, so this
        // method does not wait for receivers.
        Task.Run(() => WeakReferenceMessenger.Default.Send(new ApplyNotificationSoundMessage()));
    }

    private void SwitchNotificationsToggled(object sender, ToggledEventArgs e)
    {
        if (_canVibrate)
        {
            SystemUtilities.Vibrate();
        }

        // Sends the switch's current IsToggled, not a value from the event args.
        WeakReferenceMessenger.Default.Send(new IsNotificationsAllowedMessage(swNotifications.IsToggled));
    }

    private void SwitchImportantToggled(object sender, ToggledEventArgs e)
    {
        if (_canVibrate)
        {
            SystemUtilities.Vibrate();
        }

        WeakReferenceMessenger.Default.Send(new SetAsImportantNotificationsMessage(swImportant.IsToggled));
    }

    private void CustomSwitch_SwitchPanUpdate(IeuanWalker.Maui.Switch.CustomSwitch customSwitch, IeuanWalker.Maui.Switch.Events.SwitchPanUpdatedEventArgs e)
    {
        UpdateSwitchColor(customSwitch, e);
    }

    private void UpdateSwitchColor(IeuanWalker.Maui.Switch.CustomSwitch customSwitch, IeuanWalker.Maui.Switch.Events.SwitchPanUpdatedEventArgs e)
    {
        // Each pair picks the color for the current state and the opposite state, swapping on
        // e.IsToggled.
        var norToggledKnobColor = e.IsToggled ? _viewModel.PopupSwitchOffThumbColor : _viewModel.PopupSwitchOnThumbColor;
        var toggledKnobColor = e.IsToggled ? _viewModel.PopupSwitchOnThumbColor : _viewModel.PopupSwitchOffThumbColor;
        // Scales the percentage by 0.01, so a pan at 40 becomes 0.4 for the blends below.
        var transitionPercentage = e.Percentage * 0.01;

        var norToggledBaseColor = e.IsToggled ? _viewModel.PopupSwitchOffColor : _viewModel.PopupSwitchOnColor;
        var toggledBaseColor = e.IsToggled ? _viewModel.PopupSwitchOnColor : _viewModel.PopupSwitchOffColor;

        customSwitch.BackgroundColor = IeuanWalker.Maui.Switch.Helpers.ColorAnimationUtil.ColorAnimation(toggledBaseColor, norToggledBaseColor, transitionPercentage);
        customSwitch.KnobBackgroundColor = IeuanWalker.Maui.Switch.Helpers.ColorAnimationUtil.ColorAnimation(toggledKnobColor, norToggledKnobColor, transitionPercentage);
    }
}
