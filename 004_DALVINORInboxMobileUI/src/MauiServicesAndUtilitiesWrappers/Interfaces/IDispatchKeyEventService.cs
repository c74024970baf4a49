/*
 * Handles a back button press, and navigates back asynchronously through a supplied Blazor
 * NavigationManager.
 */
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IDispatchKeyEventService
{
    void HandleBackButtonClick();
    Task GoBackAsync(NavigationManager navigationManager);
}
