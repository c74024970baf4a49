/*
 * Shows a popup that asks the user what to do with unsaved settings changes: go back, save and
 * leave, or discard and leave. It uses the main layout view model both as its binding context and
 * as the shared record of pending changes. Each leave path marks the changes as settled and then
 * sends a message for other components to act on. An incoming
 * InterruptSettingsSavingChangesMessage also runs the discard path.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Pages;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.Core.Models;
using System.Diagnostics.CodeAnalysis;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Settings;

public partial class SettingsUnsavedChangesPopupPage : PopupPage
{
    private readonly IPopupWrapper _popupWrapper;

    private readonly MainLayoutViewModel _mainLayoutViewModel;

    public SettingsUnsavedChangesPopupPage(IPopupWrapper popupWrapper,
        MainLayoutViewModel mainLayoutViewModel)
    {
        InitializeComponent();
        _popupWrapper = popupWrapper;

        _mainLayoutViewModel = mainLayoutViewModel;
        BindingContext = _mainLayoutViewModel;

        // Any sender of this message triggers the same discard path as the Discard button.
        WeakReferenceMessenger.Default.Register<InterruptSettingsSavingChangesMessage>(this, 
            async (_, m) =>
            {
                await DiscardChanges();
            });
    }

    private async void GoBackClicked(object sender, EventArgs e)
    {
        await _popupWrapper.ClosePopupAsync();
    }

    private async void SaveLeaveClicked(object sender, EventArgs e)
    {
        await _popupWrapper.ClosePopupAsync();

        // The flag is cleared before the save request is sent.
        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        WeakReferenceMessenger.Default.Send(new SaveChangesBeforeLeavingMessage());
    }

    private async void DiscardLeaveClicked(object sender, EventArgs e)
    {
        await DiscardChanges();
    }

    private async Task DiscardChanges()
    {
        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        // Picks the back-navigation message that matches the kind of settings page that is open.
        if (_mainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage) 
        {
            WeakReferenceMessenger.Default.Send(new BlazorPageBackButtonPressedMessage());
        }
        else 
        {
            WeakReferenceMessenger.Default.Send(new MAUIPageBackButtonPressedMessage());
        }

        // The discard path closes the popup only after the message is sent, while the save path
        // closes it first.
        await _popupWrapper.ClosePopupAsync();
    }
}
