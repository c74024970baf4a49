/*
 * Profile page routed at /profile that loads the user's profile details from the profile service
 * and reads the abbreviation, first name and last name from stored preferences. After loading, it
 * subscribes to back-button messages for as long as the page lives. Each press either clears a
 * one-time skip flag on the layout view model or steps back in browser history through JavaScript.
 * Disposing the page removes that subscription.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.UserProfile;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Profile;

[Route("/profile")]
public partial class Profile : ComponentBase, IDisposable
{
    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Inject]
    private IPreferencesService PreferencesService { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IUserProfileService UserProfileService { get; set; }

    [Inject]
    public MainLayoutViewModel MainLayoutViewModel { get; set; }

    private UserProfileDetailsDto _profile;
    private string _abbreviation;
    private string _firstName;
    private string _lastName;
    private bool _loading;
    private bool _disposed;

    protected override async Task OnInitializedAsync()
    {
        // Stays true while the profile request is awaited, so a render during that await sees the
        // page as loading.
        _loading = true;
        _profile = await UserProfileService.GetUserProfileDetailsAsync();
        _abbreviation = PreferencesService.GetFromDefault<string>("userAbbreviation", "FJ");
        _firstName = PreferencesService.GetFromDefault<string>("userFirstName", "userFirstName");
        _lastName = PreferencesService.GetFromDefault<string>("userLastName", "userLastName");
        _loading = false;

        // The page may have been disposed during the await; Dispose would then already have run,
        // so registering now would leave a handler nobody removes.
        if (_disposed)
        {
            return;
        }

        WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, async (r, m) =>
        {
            // The flag covers a single press: it is cleared here so the next press goes back
            // normally.
            if (MainLayoutViewModel.IsBackNavigationOnHistoryIgnored)
            {
                //Reset value
                MainLayoutViewModel.IsBackNavigationOnHistoryIgnored = false;
                return;
            }

            await JSRuntime.InvokeVoidAsync("history.back");
        });
    }

    public void GoToNotificationList()
    {
        NavigationManager.NavigateTo("/notification-list");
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
                // Stops the messenger from calling this page's handler after the page is gone.
                WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
            }

            _disposed = true;
        }
    }
}
