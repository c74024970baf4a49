/*
 * Turns the hardware back button and in-app back navigation into actions, using shared state on
 * MainLayoutViewModel: current page name and route, the page to return to, and side-menu and modal
 * flags. HandleBackButtonClick checks conditions in a fixed priority order. It acts only by
 * sending messages or collapsing the side menu, leaving the actual navigation to whoever receives
 * the messages. GoBackAsync works out where to return from the current route, then opens a native
 * page, reopens an external website page, or navigates the Blazor NavigationManager. When nothing
 * usable is stored, it clears the return values and goes to the dashboard.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
using DALVINOR.Inbox.Mobile.UI.Pages.Papyrus;
using DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class DispatchKeyEventService : IDispatchKeyEventService
{
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
    private readonly IWeakReferenceMessengerWrapper _weakReferenceMessengerWrapper;
    private readonly IWebsiteExternalLinksPagesFactory _pagesFactory;
    private readonly ILogger _logger;
    private readonly FeedbackViewModel _feedbackViewModel;
    private readonly UpdateDialogViewModel _updateDialogViewModel;

    public DispatchKeyEventService(MainLayoutViewModel mainLayoutViewModel,
    IMainPageNavigationWrapper mainPageNavigationWrapper,
    IWeakReferenceMessengerWrapper weakReferenceMessengerWrapper,
    IWebsiteExternalLinksPagesFactory pagesFactory,
    ILogger logger,
    FeedbackViewModel feedbackViewModel,
    UpdateDialogViewModel updateDialogViewModel)
    {
        _mainLayoutViewModel = mainLayoutViewModel;
        _mainPageNavigationWrapper = mainPageNavigationWrapper;
        _weakReferenceMessengerWrapper = weakReferenceMessengerWrapper;
        _pagesFactory = pagesFactory;
        _logger = logger;
        _feedbackViewModel = feedbackViewModel;
        _updateDialogViewModel = updateDialogViewModel;
    }

    /// <summary>
    /// Only the first matching branch runs. For example, on "Dashboard" with the side menu
    /// expanded, the first press collapses the menu; a second press finds it collapsed and sends
    /// the app to the background.
    /// </summary>
    public void HandleBackButtonClick()
    {
        if (_mainPageNavigationWrapper.NavigationStackHasModalPages())
        {
            _weakReferenceMessengerWrapper.SendMessage(new MAUIPageBackButtonPressedMessage());
        }
        else if (_mainLayoutViewModel.IsInformationalCardModalOpened)
        {
            // While an informational card modal is open and the update dialog is shown, back moves
            // the app to the background instead of closing the dialog.
            if (_updateDialogViewModel.IsUpdateAppDialogShown)
            {
                _weakReferenceMessengerWrapper.SendMessage(new MoveAppToBackgroundMessage());
            }
            else
            {
                _weakReferenceMessengerWrapper.SendMessage(new CloseModalWindowMessage());
            }
        }
        else if (!string.IsNullOrEmpty(_mainLayoutViewModel.PageToReturn)
                && (_mainLayoutViewModel.CurrentPageName == "Settings" || _mainLayoutViewModel.CurrentPageName == "Inbox"))
        {
            // Reached only when a return page is stored and the current page is Settings or Inbox;
            // the Blazor side then handles returning.
            _weakReferenceMessengerWrapper.SendMessage(new BlazorPageBackButtonPressedMessage());
        }
        else if (_mainLayoutViewModel.CurrentPageName == "Login"
                || _mainLayoutViewModel.CurrentPageName == "Welcome"
                || (_mainLayoutViewModel.CurrentPageName == "Dashboard" && _mainLayoutViewModel.IsNavSideMenuCollapsed))
        {
            // Login and Welcome, and a Dashboard whose side menu is already collapsed, send the
            // app to the background rather than navigating.
            _weakReferenceMessengerWrapper.SendMessage(new MoveAppToBackgroundMessage());
        }
        else if (_mainLayoutViewModel.CurrentPageName == "Dashboard" && !_mainLayoutViewModel.IsNavSideMenuCollapsed)
        {
            // StateHasChangedMessage follows the collapse so the layout redraws with the new menu
            // state.
            _mainLayoutViewModel.CollapseNavSideMenu();
            _weakReferenceMessengerWrapper.SendMessage(new StateHasChangedMessage());
        }
        else if (_mainLayoutViewModel.CurrentPageName != "Dashboard")
        {
            // Any page name not matched above goes to Blazor back handling.
            _weakReferenceMessengerWrapper.SendMessage(new BlazorPageBackButtonPressedMessage());
        }
    }

    public async Task GoBackAsync(NavigationManager navigationManager)
    {
        // A stored route takes priority: PageToReturn is recomputed from it, overwriting any
        // earlier value.
        if (!string.IsNullOrEmpty(_mainLayoutViewModel.CurrentPageRoute))
        {
            _mainLayoutViewModel.PageToReturn = ApplicationRoutes.GetNameByRoute(_mainLayoutViewModel.CurrentPageRoute);
        }
        // Setting it to empty when the page to return is equal to the current page, because it causes infinity loop.
        _mainLayoutViewModel.PageToReturn = _mainLayoutViewModel.PageToReturn == _mainLayoutViewModel.CurrentPageName ? string.Empty : _mainLayoutViewModel.PageToReturn;

        // The stored return page becomes the current page name and is cleared in the same step,
        // and the sidebar selection follows it.
        if (!string.IsNullOrEmpty(_mainLayoutViewModel.PageToReturn))
        {
            _mainLayoutViewModel.CurrentPageName = _mainLayoutViewModel.PageToReturn;
            _mainLayoutViewModel.PageToReturn = string.Empty;
            _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(_mainLayoutViewModel.CurrentPageName);

            // Routes containing "memberportal.example" are external website pages. They are
            // reopened as a WebsitesPage unless the device is offline and the page was not loaded
            // before.
            if (!string.IsNullOrEmpty(_mainLayoutViewModel.CurrentPageRoute) && _mainLayoutViewModel.CurrentPageRoute.Contains("memberportal.example"))
            {
                if (!_mainLayoutViewModel.IsInternetAvailable && (!_pagesFactory.IsOffLinePageAndAlreadyLoaded(_mainLayoutViewModel.CurrentPageRoute)))
                {
                    // With forceLoad and replace both false, the dashboard opens without a full
                    // reload and as a new history entry.
                    navigationManager.NavigateTo("/dashboard", false, false);
                }
                else
                {
                    // For the feedback route nothing further happens and no page is opened.
                    if (!_mainLayoutViewModel.CurrentPageRoute.Contains(ApplicationRoutes.FEEDBACK))
                    {
                        _mainLayoutViewModel.CurrentPageName = ApplicationRoutes.GetNameByRoute(_mainLayoutViewModel.CurrentPageRoute);
                        _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(_mainLayoutViewModel.CurrentPageName);
                        _mainLayoutViewModel.IsBackNavigationOnHistoryIgnored = true;
                        await _mainPageNavigationWrapper.OpenPageAsync(_pagesFactory.ConstructPage<WebsitesPage>(_mainLayoutViewModel.CurrentPageRoute));
                        WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(true));
                    }
                }
            }
            else
            {
                // Three routes open native pages through the factory, with display names that
                // differ from the route, such as "/ContactList" becoming "Contact List"; any other
                // route starting with "/" goes through NavigationManager.
                if (!string.IsNullOrEmpty(_mainLayoutViewModel.CurrentPageRoute) && _mainLayoutViewModel.CurrentPageRoute.StartsWith("/"))
                {
                    switch (_mainLayoutViewModel.CurrentPageRoute)
                    {
                        case "/Papyrus":
                            _mainLayoutViewModel.CurrentPageName = "Papyrus";
                            _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(_mainLayoutViewModel.CurrentPageName);
                            await _mainPageNavigationWrapper.OpenPageAsync(_pagesFactory.ConstructPage<PapyrusFlyoutPage>("/Papyrus"));
                            break;
                        case "/ContactList":
                            _mainLayoutViewModel.CurrentPageName = "Contact List";
                            _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(_mainLayoutViewModel.CurrentPageName);
                            await _mainPageNavigationWrapper.OpenPageAsync(_pagesFactory.ConstructPage<ContactListFlyoutPage>("/ContactList"));
                            break;
                        case "/ReportsDebriefs":
                            _mainLayoutViewModel.CurrentPageName = "Reports/Debriefs";
                            _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(_mainLayoutViewModel.CurrentPageName);
                            await _mainPageNavigationWrapper.OpenPageAsync(_pagesFactory.ConstructPage<ReportsAndDebriefsPage>("/ReportsDebriefs"));
                            break;
                        default:
                            _mainLayoutViewModel.IsBackNavigationOnHistoryIgnored = true;
                            navigationManager.NavigateTo(_mainLayoutViewModel.CurrentPageRoute, false, false);
                            break;
                    }
                }
                else
                {
                    // A route that is empty or does not start with "/" cannot be reopened, so the
                    // return state is dropped and the dashboard is shown.
                    DiscardPageToReturnValues();
                    navigationManager.NavigateTo("/dashboard", false, false);
                }
            }
        }
        else
        {
            // Nothing to return to, so the same fallback to the dashboard applies.
            DiscardPageToReturnValues();
            navigationManager.NavigateTo("/dashboard", false, false);
        }
    }

    /// <summary>
    /// Clears both the return page and the route, and sets IsBackNavigationOnHistoryIgnored before
    /// the caller navigates.
    /// </summary>
    private void DiscardPageToReturnValues()
    {
        _mainLayoutViewModel.PageToReturn = string.Empty;
        _mainLayoutViewModel.CurrentPageRoute = string.Empty;
        _mainLayoutViewModel.IsBackNavigationOnHistoryIgnored = true;
    }
}
