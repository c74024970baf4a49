/*
 * Shows the shared layout view model's list of manageable apps and fills it when the page appears,
 * unless the list already has items. OnAppearing raises the busy flag while the list is built,
 * then subscribes to back-button and state-changed messages. OnDisappearing clears the binding,
 * unsubscribes and bumps a counter, so an appearance still awaiting its build skips registering.
 * Going back resets the list and closes the page through the navigation wrapper.
 */
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Messaging;

using System;
using System.Threading.Tasks;

using DALVINOR.Inbox.Mobile.Core.Messages;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;

/// <summary>
/// Manages the display and configuration of managed applications
/// </summary>
public partial class AppsManagingPage : ContentPage
{
	private readonly MainLayoutViewModel _viewModel;
	private readonly IMainPageNavigationWrapper _mainPageNavigation;
	/// <summary>
	/// Incremented on each disappearance; OnAppearing compares a copy taken before its await to
	/// detect that the page was left meanwhile.
	/// </summary>
	private int _appearanceVersion;

	public AppsManagingPage(MainLayoutViewModel viewModel, IMainPageNavigationWrapper mainPageNavigation)
	{
		InitializeComponent();
		BindingContext = viewModel;
		_viewModel = viewModel;
        _mainPageNavigation = mainPageNavigation;
    }

    /// <summary>
    /// Builds the view by loading manageable applications
    /// </summary>
    private async Task BuildViewAsync()
    {
        // An existing list is reused, so returning to the page without a reset does not rebuild
        // it.
        if (_viewModel.ManageableAppItems.Any())
            return;

        // Waits 500 ms off the UI thread, then queues the menu setup on the main thread; the task
        // completes once the setup is queued, not necessarily run.
        await Task.Run(async () => {
            await Task.Delay(500);

            MainThread.BeginInvokeOnMainThread(() => {
                _viewModel.SetManageableAppsMenu();
            });
        });
    }

    /// <summary>
    /// Navigates back to the previous page, clearing the current menu
    /// </summary>
    private async void GoBackClicked(object sender, EventArgs e)
    {
        await HandleBackButtonPressedAsync();
    }

    protected override async void OnAppearing()
    { 
        base.OnAppearing();
        // OnDisappearing sets BindingContext to null, so it is restored here on every later
        // appearance.
        if (BindingContext == null)
        {
            BindingContext = _viewModel;
        }

        _viewModel.IsSavingData = true;
        var appearanceVersion = _appearanceVersion;
        await BuildViewAsync();
        _viewModel.IsSavingData = false;

        // The page was left while the build was running; OnDisappearing has already unregistered.
        if (appearanceVersion != _appearanceVersion)
            return;

        // OnDisappearing unregisters both handlers, which lets the next appearance register them
        // again for this page.
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, async (_, m) =>
        {
            await HandleBackButtonPressedAsync();
        });

        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (r, m) =>
        {
            UpdatePageTopMargin();
        });
    }

    private async Task HandleBackButtonPressedAsync()
    {
        _viewModel.IsSavingData = true;

        // The reset is queued without awaiting, so it may run before or after the page closes; the
        // busy flag clears only after closing finishes.
        _ = Task.Run(() => {
            MainThread.BeginInvokeOnMainThread(() => {
                _viewModel.ResetManageableAppItems();
            });
        });

        await _mainPageNavigation.ClosePageAsync(true);

        _viewModel.IsSavingData = false;
    }

    protected override void OnDisappearing()
    { 
        base.OnDisappearing();
        BindingContext = null;
        _appearanceVersion++;

        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        UpdatePageTopMargin();
    }

    private void UpdatePageTopMargin()
    {
        // Runs on every size allocation and each StateHasChangedMessage, setting the status bar
        // color from the view model.
        Dispatcher.Dispatch(() =>
        {
            StatusBar.SetColor(_viewModel.BrowserNavBarBackground);
        });
    }

    private async void SetToDefaultTapped(object sender, TappedEventArgs e)
    {
        // The tap animation finishes before the view model's reset command is queued on the main
        // thread.
        await SystemUtilities.AnimateAsync(hslSetToDefault);

        await Task.Run(() => {
            MainThread.BeginInvokeOnMainThread(() =>  {
                _viewModel.SetToDefaultApplicationsOrder.Execute(null);
            });
        });
    }
}
