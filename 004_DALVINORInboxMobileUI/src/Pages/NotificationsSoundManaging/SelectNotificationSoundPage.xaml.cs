/*
 * Lets the user pick a notification sound for one category, subcategory and entity type through a
 * shared sound-managing view model. The constructor hands those values to the view model before
 * calling InitializePage. While the page is visible it listens on the weak-reference messenger for
 * back presses, state changes and save-before-leaving requests. Leaving either closes the page or,
 * when the main layout view model flags unsaved changes, keeps the page open and sends a message
 * about those changes.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging;

public partial class SelectNotificationSoundPage : ContentPage
{
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly NotificationsSoundManagingViewModel _viewModel;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly IStatusBarService _statusBarService;

    public SelectNotificationSoundPage(NotificationsSoundManagingViewModel viewModel,
                                         MainLayoutViewModel mainLayoutViewModel,
                                         IMainPageNavigationWrapper mainPageNavigation,
                                         NotificationCategory category,
                                         NotificationSubCategory subCategory,
                                         NotificationEntityType notificationEntityType,
                                         IStatusBarService statusBarService)
    {
        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = viewModel;
        _mainLayoutViewModel = mainLayoutViewModel;
        _mainPageNavigation = mainPageNavigation;
        _viewModel.NotificationEntityType = notificationEntityType;
        _statusBarService = statusBarService;

        // Attached before InitializePage runs, so the handler is in place for anything that call
        // triggers. It is detached only on the back path that actually closes the page.
        _viewModel.OnNavigatedToSoundsPage += HandleSoundsLoaded;
        _viewModel.Category = category;
        _viewModel.SubCategory = subCategory;
        _viewModel.InitializePage();
    }

    private void HandleSoundsLoaded()
    {
        // Sets a fixed inset of 20 on the left and 5 on the right once the sounds page is reached.
        scrollableContent.Margin = new Thickness(left: 20, top: 0, right: 5, bottom: 0);
    }

    private async void GoBackClicked(object sender, EventArgs e)
    {
        await HandleBackButtonPressedAsync();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Each registration is keyed to this page and removed in OnDisappearing. Registering the
        // same message type twice for one recipient throws, so the pairing with OnDisappearing is
        // what lets the page appear again.
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, async (_, m) =>
        {
            await HandleBackButtonPressedAsync();
        });

        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (r, m) =>
        {
            UpdatePageTopMargin();
        });

        WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, (r, m) =>
        {
            // The flag is set to unchanged before the save command runs, so a later back press
            // takes the closing path.
            _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;

            _viewModel.SaveSound.Execute(null);
        });
    }

    private async Task HandleBackButtonPressedAsync()
    {
        // A false SettingsNotChanged means unsaved edits. The page then stays open, clears
        // IsBlazorPage and sends SettingsUnsavedChangesMessage instead of navigating.
        if (!_mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged)
        {
            _mainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = false;

            WeakReferenceMessenger.Default.Send(new SettingsUnsavedChangesMessage());
        }
        else
        {
            _viewModel.OnNavigatedToSoundsPage -= HandleSoundsLoaded;

            await _mainPageNavigation.ClosePageAsync(true);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);

        // Leaving while edits are still flagged sends an interrupt message so that any pending
        // save flow can stop.
        if (!_mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged)
        {
            WeakReferenceMessenger.Default.Send(new InterruptSettingsSavingChangesMessage());
            WeakReferenceMessenger.Default.Unregister<InterruptSettingsSavingChangesMessage>(this);
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        // The status bar style is reapplied on every size change, and also on each
        // StateHasChangedMessage.
        UpdatePageTopMargin();
    }

    private void UpdatePageTopMargin()
    {
        _statusBarService.SetStatusBarStyle(this, _mainLayoutViewModel.ExternalLinksNavBarBackground);
    }
}
