using Android.Webkit;

using DALVINOR.Inbox.Mobile.Core.Constants;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
using DALVINOR.Inbox.Mobile.UI.Pages.Papyrus;
using DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

using MudBlazor;

using System.Collections.Concurrent;

namespace DALVINOR.Inbox.Mobile.UI.Shared
{
    /// <summary>
    /// Implements IDisposable so that Blazor calls Dispose when the layout leaves the render tree,
    /// which is where the subscriptions made during initialization are undone.
    /// </summary>
    public class MainLayout : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Single lock instance used both by SetupResetDialog (through LockAsync) and by
        /// RefreshNotificationListAsync (through LockWithoutWaitingAsync), so the reset-dialog flag
        /// check and the notification pull run under the same lock.
        /// </summary>
        private readonly SemaphoreLocker _locker = new();

        /// <summary>
        /// Holds the last direction reported by the SwipeArea; only RightToLeft triggers an action,
        /// and other directions are simply stored.
        /// </summary>
        private MudBlazor.SwipeDirection _swipeDirection;
        /// <summary>
        /// Cached connectivity. It is seeded at startup and refreshed through
        /// InvalidateOnlineStateAsync right before sign-out and menu navigation, so those decisions
        /// never rely on the startup value.
        /// </summary>
        private bool _isOnline;
        /// <summary>
        /// Re-entrancy flag for ValidateAccessToWebApps. While one menu navigation is running, any
        /// further click or NavigationRouteMessage is dropped, not queued.
        /// </summary>
        private bool _processing;

        /// <summary>
        /// Blazor fills these through property injection after construction, so they can be used
        /// from OnInitialized onward; the default! initializers only silence nullable warnings.
        /// </summary>
        [Inject] FeedbackViewModel FeedbackViewModel { get; set; } = default!;
        [Inject] MainLayoutViewModel ViewModel { get; set; } = default!;
        [Inject] IServiceProvider ServiceProvider { get; set; } = default!;
        [Inject] NavigationManager NavigationManager { get; set; } = default!;
        [Inject] IUserAccountService UserAccountService { get; set; } = default!;
        [Inject] INativeSnackbarService NativeSnackbarService { get; set; } = default!;
        [Inject] IWebsiteExternalLinksPagesFactory PagesFactory { get; set; } = default!;
        [Inject] NotificationListViewModel NotificationListViewModel { get; set; } = default!;
        [Inject] ApplicationAuthorizationViewModel ApplicationAuthorizationViewModel { get; set; } = default!;
        [Inject] UpdateDialogViewModel UpdateDialogViewModel { get; set; } = default!;
        [Inject] IInternetStateProvider InternetState { get; set; } = default!;
        [Inject] ILogger Logger { get; set; } = default!;
        [Inject] public IJSRuntime JsRuntime { get; set; } = default!;
        [Inject] public FeaturePopupsViewModel FeaturePopupsViewModel { get; set; } = default!;
        [Inject] public IMainPageNavigationWrapper MainPageNavigationWrapper { get; set; } = default!;
        [Inject] private IJsContextService JsContextService { get; set; } = default!;
        [Inject] private SabreCredsViewModel SabreCredsViewModel { get; set; } = default!;
        [Inject] private IPopupWrapper PopupWrapper { get; set; } = default!;

        /// <summary>
        /// Subscribes before anything else, so messages sent during the rest of initialization
        /// already reach this layout. It also wires the view models together: MainLayoutViewModel
        /// receives the page factory and the feedback view model, and the feedback view model
        /// receives the popup wrapper. Those view models therefore depend on this layout having
        /// initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            SubscribeToMessages();

            // Seeds the flag from the provider's current value without forcing a re-check.
            _isOnline = InternetState.IsOnline;
            ViewModel.PagesFactory = PagesFactory;

            // DeviceDisplay is static, so this subscription keeps the component reachable until
            // Dispose(bool) removes it.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;

            ViewModel.IncidentsViewModel = FeedbackViewModel;
            FeedbackViewModel.PopupWrapper = PopupWrapper;
        }

        /// <summary>
        /// A display change, such as an orientation change, collapses the side menu and then asks
        /// for a re-render, because the event arrives outside Blazor's own event handling.
        /// </summary>
        private void DeviceDisplay_MainDisplayInfoChanged(object? sender, DisplayInfoChangedEventArgs e)
        {
            ViewModel.CollapseNavSideMenu();
            StateHasChanged();
        }

        /// <summary>
        /// Registers every IInterceptor from the container as a location-changing handler, only on
        /// the first render, so each later navigation passes through all of them exactly once.
        /// Doing this on every render would stack duplicate handlers.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
#nullable disable
                // GetServices returns an empty sequence when no IInterceptor is registered, in
                // which case nothing is added.
                ServiceProvider.GetServices<IInterceptor>().ToList().ForEach(i => NavigationManager.RegisterLocationChangingHandler(i.Intercept));
#nullable enable
            }
        }

        /// <summary>
        /// Action button of the reset card. It clears the offline notifications, re-renders, and
        /// moves to the notification list unless that list is already the current page. GoToRoute
        /// is async void, so this method can return before that navigation completes.
        /// </summary>
        public async Task ResetNotificationsAsync()
        {
            await NotificationListViewModel.ClearOfflineNotificationsAsync();

            await InvokeAsync(StateHasChanged);

            if (ViewModel.CurrentPageName != "/notification-list")
            {
                GoToRoute("/notification-list");
            }
        }

        /// <summary>
        /// Close button of the reset card; it only hides the card. WasResetActivated stays true, so
        /// SetupResetDialog will not reopen the card while that flag remains set.
        /// </summary>
        public async Task CloseResetDialogueAsync()
        {
            NotificationListViewModel.IsResetNotificationsDialogueShown = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Top padding for the body section, derived from NavBarHeight. Example with NavBarHeight
        /// 56: menu expanded and offline gives 56px; expanded, online and not on a wizard sub-page
        /// gives 112px, room for two bars; expanded, online and on a wizard sub-page gives 56px;
        /// collapsed gives 0 whatever the connectivity.
        /// </summary>
        private string GetBodyPadding(bool isCollapsed, bool isOnline)
        {
            if (!isCollapsed && !isOnline)
            {
                return $"padding-top: {ViewModel.NavBarHeight}px;";
            }
            else if (!isCollapsed & isOnline)
            {
                // Wizard sub-pages get a single bar height even when online.
                if (!Constants.ApplicationRoutes.WizardSubPages.Contains(ViewModel.CurrentPageName))
                {
                    return $"padding-top: {2 * ViewModel.NavBarHeight}px;";
                }

                return $"padding-top: {ViewModel.NavBarHeight}px;";
            }
            else
                return "padding-top: 0";
        }

        /// <summary>
        /// Each registration pairs a message type with this layout as the recipient; the messenger
        /// holds the recipient only through a weak reference.
        /// </summary>
        private void SubscribeToMessages()
        {
            // The method-group handlers are async void and catch their own exceptions, so a
            // failure does not surface to the sender.
            WeakReferenceMessenger.Default.Register<RefreshOfflineNotificationsMessage>(this, RefreshOfflineNotificationsMessageHandlerAsync);

            WeakReferenceMessenger.Default.Register<PushNotificationClickedMessage>(this, HandlePushNotificationClickedMessage);

            WeakReferenceMessenger.Default.Register<NavigationRouteMessage>(this, NavigationRouteMessageHandlerAsync);

            // Lets any view model request a re-render; InvokeAsync moves the call onto the
            // renderer's dispatcher, because senders may run on any thread.
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (_, _) => await InvokeAsync(StateHasChanged));

            // Every ResponseMessage is passed on, and SetupResetDialog acts only on the
            // ResetNotifications type.
            WeakReferenceMessenger.Default.Register<ResponseMessage>(this, async (_, m) => await SetupResetDialog(m));

            // Sign-out re-checks connectivity first and does nothing while offline, so the session
            // stays as it is until a connection exists. When online it collapses the nav menu,
            // clears notification and authorization state, awaits the view model's sign-out
            // operations, and navigates to /login only after they finish.
            WeakReferenceMessenger.Default.Register<SignOutMessage>(this, async (_, _) =>
            {
                try
                {
                    await InternetState.InvalidateOnlineStateAsync();
                    _isOnline = InternetState.IsOnline;
                    if (!_isOnline)
                    {
                        return;
                    }

                    Logger.LogCustomEventToAppInsights("Sign Out Message");
                    ViewModel.IsNavMenuCollapsed = true;
                    NotificationListViewModel.Reset();
                    ApplicationAuthorizationViewModel.ClearOptions();
                    await ViewModel.SignOutOperations();
                    // Stores a display name here, not a route, in the same way as the other
                    // branches that set CurrentPageName.
                    ViewModel.CurrentPageName = "Login";
                    NavigationManager.NavigateTo("/login");
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Error while performing sign out.");
                }
            });

            // Calls the page script's scrollVerticallyToBottom with the side menu's scroll
            // container selector. If the function is missing or fails, the error is only logged.
            WeakReferenceMessenger.Default.Register<ScrollToBottomOfSideMenuMessage>(this, async (_, m) =>
            {
                try
                {
                    await JsRuntime.InvokeVoidAsync("scrollVerticallyToBottom", ".menu-items-block");
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Error scrolling to the bottom of side menu");
                }
            });

            // The coordinates come back to .NET through the JsContextService reference passed to
            // the script. On failure a default PointF at (0, 0) is registered, so JsContextService
            // still gets a result for this request.
            WeakReferenceMessenger.Default.Register<GetElementCoordinatesMessage>(this, async (_, m) =>
            {
                try
                {
                    await JsRuntime.InvokeVoidAsync("getElementCoordinates", m.ElementSelector, DotNetObjectReference.Create(JsContextService));
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, $"Error retrieving element ({m.ElementSelector}) coordinates");
                    JsContextService.RegisterResult(new System.Drawing.PointF());
                }
            });


            // Application raises this event for OS theme changes; the handler is removed in
            // Dispose(bool).
            Application.Current!.RequestedThemeChanged += CurrentRequestedThemeChanged;
        }

        /// <summary>
        /// Runs on every OS theme change and delegates to the view model; no re-render is requested
        /// here.
        /// </summary>
        private void CurrentRequestedThemeChanged(object? sender, AppThemeChangedEventArgs a)
        {
            ViewModel.UpdateAppThemeToDeviceThemeIfNeeded();
        }

        /// <summary>
        /// The flag check and the flag set both happen inside the lock, so two ResetNotifications
        /// responses arriving together show the card only once. WasResetActivated makes the card a
        /// one-time prompt: after the first showing, later responses are ignored even once the card
        /// has been closed.
        /// </summary>
        private async Task SetupResetDialog(ResponseMessage message)
        {
            try
            {
                await _locker.LockAsync(async () =>
                {
                    if (message.Type == InfoViewType.ResetNotifications && !NotificationListViewModel.IsResetNotificationsDialogueShown && !NotificationListViewModel.WasResetActivated)
                    {
                        NotificationListViewModel.IsResetNotificationsDialogueShown = true;
                        NotificationListViewModel.WasResetActivated = true;
                        await InvokeAsync(StateHasChanged);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error while showing reset popup");
            }
        }

        /// <summary>
        /// A tapped push notification collapses the side menu, starts closing all modal MAUI pages,
        /// and routes to the notification list. The close call is not awaited, so the route change
        /// does not wait for the modals to close.
        /// </summary>
        private void HandlePushNotificationClickedMessage(object recipient, PushNotificationClickedMessage message)
        {
            ViewModel.CollapseNavSideMenu();

            MainPageNavigationWrapper.CloseAllModalPagesAsync();

            GoToRoute("/notification-list");
        }

        /// <summary>
        /// Skipped while the user is on the notification list or the login page. Otherwise it
        /// fetches the unread count, sets the badge flag, broadcasts the count, pulls notifications
        /// and re-renders. Example: a count of 3 sets HasUnreadNotifications to true and sends
        /// CountOfUnreadNotifications = 3; a count of 0 clears the flag.
        /// </summary>
        private async void RefreshOfflineNotificationsMessageHandlerAsync(object recipient, RefreshOfflineNotificationsMessage message)
        {
            try
            {
                // A plain substring test on the whole URI, so any URI containing either segment
                // counts as a match.
                if (!NavigationManager.Uri.Contains("/notification-list") &&
                    !NavigationManager.Uri.Contains("/login"))
                {
                    long count = await ViewModel.GetUnreadNotificationsCountAsync();
                    ViewModel.HasUnreadNotifications = count > 0;
                    WeakReferenceMessenger.Default.Send<CountOfUnreadNotificationsChangedMessage>(new CountOfUnreadNotificationsChangedMessage { CountOfUnreadNotifications = count });
                    await RefreshNotificationListAsync();
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error refreshing offline notifications.");
            }
        }

        /// <summary>
        /// The pull runs on the thread pool through Task.Run inside the shared lock, so the UI
        /// dispatcher is not held while notifications are fetched.
        /// </summary>
        private async Task RefreshNotificationListAsync()
        {
            await _locker.LockWithoutWaitingAsync(async () =>
            {
                await Task.Run(async () =>
                {
                    await NotificationListViewModel.PullNotificationsAsync();
                });
            });
        }

        /// <summary>
        /// Null messages, and messages with no menu item, are ignored; otherwise the request takes
        /// the same path as a side-menu click.
        /// </summary>
        private async void NavigationRouteMessageHandlerAsync(object recipient, NavigationRouteMessage message)
        {
            if (message != null && message.NavMenuItem != null)
            {
                await ValidateAccessToWebApps(message.NavMenuItem);
            }
        }

        /// <summary>
        /// Entry point for side-menu clicks and NavigationRouteMessages. Navigation goes ahead only
        /// if the device is online, if the title is an offline-mode application, or if the route's
        /// page was already loaded for offline use; in any other case the click has no effect. The
        /// current MAUI page is then closed and the item opened: one after the other for Contact
        /// List, and concurrently for every other item.
        /// </summary>
        private async Task ValidateAccessToWebApps(NavMenuItemDetails details)
        {
            if (_processing)
            {
                return;
            }

            // Set before the first await, so a second call that arrives during
            // InvalidateOnlineStateAsync sees the flag and returns.
            _processing = true;

            try
            {
                await InternetState.InvalidateOnlineStateAsync();
                _isOnline = InternetState.IsOnline;

                if (_isOnline || UI.Constants.ApplicationRoutes.IsOffLineModeApplication(details.Title) || PagesFactory.IsOffLinePageAndAlreadyLoaded(details.Route))
                {
                    if (!details.Title.Equals("Contact List"))
                    {
                        // Both tasks start at once, so MenuItemClickedAsync may begin before
                        // ClosePageAsync has finished.
                        await Task.WhenAll(new List<Task>
                        {
                            MainPageNavigationWrapper.ClosePageAsync(true),
                            MenuItemClickedAsync(details),
                        });
                    }
                    else
                    {
                        // Contact List waits for the current page to close before its page is
                        // opened.
                        await MainPageNavigationWrapper.ClosePageAsync(true);
                        await MenuItemClickedAsync(details);
                    }
                }
            }
            catch
            {
                // Any exception ends the attempt without logging, and the finally block clears the
                // flag in every case.
                _processing = false;
            }
            finally
            {
                _processing = false;
            }
        }

        /// <summary>
        /// Bound to the SwipeArea around the side menu. A right-to-left swipe toggles the menu and
        /// releases the scroll lock.
        /// </summary>
        private void OnSwipe(MudBlazor.SwipeDirection swipeDirection)
        {
            _swipeDirection = swipeDirection;
            if (_swipeDirection == MudBlazor.SwipeDirection.RightToLeft)
            {
                ToggleNavSideMenuAsync();
            }
        }

        /// <summary>
        /// Handler for the navigation bar's menu button. When HandleFeaturePopupsDisplayingAsync
        /// allows it, the side menu is toggled, the page behind it is locked from scrolling, and
        /// the next side-menu tooltip is shown.
        /// </summary>
        private async void OpenMenuAsync()
        {
            if (await HandleFeaturePopupsDisplayingAsync())
            {
                ViewModel.ToggleNavSideMenu();
                await LockMainScrollAsync();
                await FeaturePopupsViewModel.ShowNextTooltipForCurrentPageAsync("side-menu");
            }
        }

        /// <summary>
        /// Toggles the side menu, releases the scroll lock taken by OpenMenuAsync and re-renders.
        /// The close button, the swipe and the manage-apps button all use it.
        /// </summary>
        private async void ToggleNavSideMenuAsync()
        {
            ViewModel.ToggleNavSideMenu();
            await UnlockMainScrollAsync();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Calls the page script's lockScroll with a null first argument and the block-scroll class
        /// name; unlockScroll is called with the same class name.
        /// </summary>
        private async Task LockMainScrollAsync()
        {
            await JsRuntime.InvokeVoidAsync("lockScroll", null, "block-scroll");
        }

        private async Task UnlockMainScrollAsync()
        {
            await JsRuntime.InvokeVoidAsync("unlockScroll", null, "block-scroll");
        }

        /// <summary>
        /// Closes the side menu and re-renders. Then, on a pool thread, it clears
        /// ManageableAppItems and posts the opening of AppsManagingPage back to the main thread,
        /// because MAUI page navigation runs on the UI thread.
        /// </summary>
        private async void ManageAppsAsync()
        {
            ToggleNavSideMenuAsync();
            await InvokeAsync(StateHasChanged);
            await Task.Run(() =>
            {
                ViewModel.ManageableAppItems.Clear();
                MainThread.BeginInvokeOnMainThread(async () => await MainPageNavigationWrapper.OpenPageAsync(new AppsManagingPage(ViewModel, MainPageNavigationWrapper)));
            });
        }

        /// <summary>
        /// Used by the navigation bar and the notification paths, and
        /// HandleFeaturePopupsDisplayingAsync can veto it. Before navigating it saves the current
        /// page name as PageToReturn, fills CurrentPageRoute from the URI only when it is empty,
        /// and looks up the new page name from the route table. Example: a URI made of the base URI
        /// followed by dashboard leaves /dashboard in CurrentPageRoute.
        /// </summary>
        private async void GoToRoute(string route)
        {
            if (await HandleFeaturePopupsDisplayingAsync() == false)
            {
                return;
            }

            ViewModel.PageToReturn = ViewModel.CurrentPageName;
            ViewModel.CurrentPageRoute = string.IsNullOrEmpty(ViewModel.CurrentPageRoute)
                ? NavigationManager.Uri.Replace(NavigationManager.BaseUri, "/")
                : ViewModel.CurrentPageRoute;
            ViewModel.CurrentPageName = UI.Constants.ApplicationRoutes.GetNameByRoute(route);
            NavigationManager.NavigateTo(route);
        }

        /// <summary>
        /// Returns false only when feature popups are disabled, the URI contains /about, the user
        /// has updated the app and still has unread feature popups. In that case it sets
        /// IsUserNavigatingFromAboutPage and re-renders, and the caller cancels its navigation;
        /// every other case returns true.
        /// </summary>
        private async Task<bool> HandleFeaturePopupsDisplayingAsync()
        {
            if (FeaturePopupsViewModel.IsFeaturePopupsEnabled)
            {
                return true;
            }

            if (NavigationManager.Uri.Contains("/about")
                && FeaturePopupsViewModel.IsExistingUserUpdatedApp
                && FeaturePopupsViewModel.UserHasUnreadFeaturePopups)
            {
                FeaturePopupsViewModel.IsUserNavigatingFromAboutPage = true;
                await InvokeAsync(StateHasChanged);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the selection only in AllSortedNavMenuItems and PersonalGroupItems; other item
        /// collections keep their IsSelected values.
        /// </summary>
        private void DeselectMenuItems()
        {
            foreach (var item in ViewModel.AllSortedNavMenuItems.Where(x => x.IsSelected).ToList())
            {
                item.IsSelected = false;
            }

            foreach (var buttonItem in ViewModel.PersonalGroupItems.Where(x => x.IsSelected).ToList())
            {
                buttonItem.IsSelected = false;
            }
        }

        /// <summary>
        /// Handles a clicked menu item by route, trying these branches in order: logout, the
        /// website/external links list, https routes, three titled routes that open native MAUI
        /// pages, and then in-app routes or mailto links. Each branch returns after it navigates,
        /// so only one applies. Any exception is logged and sends the user to /dashboard.
        /// </summary>
        private async Task MenuItemClickedAsync(NavMenuItemDetails menuItemDetail)
        {
            try
            {
                // The Feedback route is overwritten with the FEEDBACK constant after the view
                // model refreshes it, so which branch below handles Feedback depends on that
                // constant's form.
                if (menuItemDetail.Title.Equals("Feedback"))
                {
                    ViewModel.InvalidateFeedbackRoute();
                    menuItemDetail.Route = DALVINOR.Inbox.Mobile.UI.Constants.ApplicationRoutes.FEEDBACK;
                }

                // Shared preparation for every item: release the scroll lock, clear the selection,
                // collapse the side menu and recompute the nav bar height from the user's
                // configuration.
                await UnlockMainScrollAsync();
                DeselectMenuItems();
                ViewModel.IsNavSideMenuCollapsed = true;
                ViewModel.NavBarHeight = ViewModel.GetNavBarHeight(ViewModel.UserApplicationConfiguration);
                // Logout clears the Android WebView cookie store, the remembered route,
                // notifications, authorization options and marketplace data before signing out, so
                // web sessions kept in cookies do not survive the sign-out. Unlike the
                // SignOutMessage handler, this path does not check connectivity.
                if (menuItemDetail.Route == "/logout")
                {
                    CookieManager.Instance!.RemoveAllCookie();
                    ViewModel.CurrentPageRoute = string.Empty;
                    NotificationListViewModel.Reset();
                    ApplicationAuthorizationViewModel.ClearOptions();
                    await SabreCredsViewModel.ClearAllSABREDataFromMarketplace();
                    await SignOutAsync();
                    ViewModel.CollapseNavMenu();
                    return;
                }

                // The links list is a Blazor page; other subscribers learn about the page change
                // through NavigationPageStateChangedMessage.
                if (menuItemDetail.Route == "/dalvinor-website-external-links")
                {
                    ViewModel.PageToReturn = ViewModel.CurrentPageName;

                    ViewModel.CurrentPageName = menuItemDetail.Title;
                    NavigationManager.NavigateTo(menuItemDetail.Route);
                    WeakReferenceMessenger.Default.Send(new NavigationPageStateChangedMessage());
                    return;
                }

                if (menuItemDetail.Route.Contains("https://"))
                {
                    ViewModel.PageToReturn = ViewModel.CurrentPageName;

                    // Privacy documents and untitled items keep the current page name, so the
                    // sidebar highlight stays on the page underneath.
                    if (!menuItemDetail.Route.ToLower().Contains("privacy") &&
                        !string.IsNullOrEmpty(menuItemDetail.Title))
                    {
                        ViewModel.CurrentPageName = menuItemDetail.Title;
                        ViewModel.SelectMenuItemForSidebarInWebView(menuItemDetail.Title);
                    }
                    else
                    {
                        ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                    }

                    // Routes that contain reserve, sabre or quickflt2 need stored credentials, and
                    // this is checked only while online. When no account is returned, the check is
                    // skipped and the item opens normally.
                    if (IsAppRequiresSabreCreds(menuItemDetail) && InternetState.IsOnline)
                    {
                        UserAccount? account = await UserAccountService.GetUserAccountAsync();
                        if (account is not null)
                        {
                            if (!account.ContainsSabreCreds)
                            {
                                // No stored credentials: the user goes to the setup page, which
                                // receives the inverse of NavigateToBlazorPageOnBackClick and the
                                // app route to resume.
                                NavigateToSabreSetupPage(!menuItemDetail.NavigateToBlazorPageOnBackClick, menuItemDetail.Route);
                                return;
                            }

                            bool isValidated = await SabreCredsViewModel.ValidateExistingSabreCredsAsync(account);
                            // An invalid_grant error, the standard OAuth 2.0 code for a rejected
                            // grant, clears all cached data and sends the user to set a new
                            // password. Any other validation failure stops the click with no
                            // navigation.
                            if (!isValidated && SabreCredsViewModel.SabreResVerificationInfo is not null && SabreCredsViewModel.SabreResVerificationInfo.Error.Equals("invalid_grant"))
                            {
                                await ClearAllSabreCacheAndNavigateToSetNewSabrePassword(menuItemDetail);
                                return;
                            }

                            if (!isValidated)
                            {
                                return;
                            }

                        }
                    }

                    // The browser is chosen from the UserApplications entry whose RedirectUrl
                    // matches the route: External opens the system browser and InAppWebView opens
                    // a WebsitesPage. A route with no entry loads in the web view only for the
                    // listed hosts or PDF URLs; everything else, including any route containing
                    // privacy, opens in ExternalLinksPage.
                    UserApplicationsDtoV2? userApp = MainLayoutViewModel.UserApplications.FirstOrDefault(x => x.RedirectUrl == menuItemDetail.Route);
                    // Set for any route that contains privacy, whatever its file extension.
                    bool isPdfFile = menuItemDetail.Route.ToLower().Contains("privacy");
                    bool isLoadInWebView =
                        (userApp is not null && userApp.BrowserType == ApplicationBrowserType.InAppWebView) ||
                        (userApp is null && (
                             menuItemDetail.Route.Contains("crewunion.example") ||
                             menuItemDetail.Route.Contains("knowncrewmember") ||
                             HttpUrlUtilities.IsPdfFileUrl(menuItemDetail.Route)
                           )
                        );
                    if (userApp is not null && userApp.BrowserType == ApplicationBrowserType.External)
                    {
                        // Launching externally restores the previous page name and selection,
                        // since the app itself does not change page. If the launcher cannot open
                        // the route, the user sees a snackbar and the error is logged.
                        if (await Launcher.CanOpenAsync(menuItemDetail.Route))
                        {
                            DeselectMenuItems();
                            ViewModel.CurrentPageName = ViewModel.PageToReturn;
                            ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                            await Launcher.OpenAsync(menuItemDetail.Route);
                        }
                        else
                        {
                            await NativeSnackbarService.ShowSnackbarAsync("Unable to open " + menuItemDetail.Title);
                            Logger.LogError($"Unable to open external browser for {menuItemDetail.Title} - {menuItemDetail.Route}");
                        }
                    }
                    else if (isLoadInWebView && !isPdfFile)
                    {
                        ViewModel.CurrentPageRoute = menuItemDetail.Route;
                        await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<WebsitesPage>(menuItemDetail.Route));
                    }
                    else
                    {
                        // Restores the previous page name and selection as in the external case,
                        // because the Blazor page underneath does not change.
                        DeselectMenuItems();
                        ViewModel.CurrentPageName = ViewModel.PageToReturn;
                        ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                        await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<ExternalLinksPage>(menuItemDetail.Route));
                    }

                    return;
                }

                // The next three branches open native MAUI pages from the factory instead of using
                // Blazor routing; both a leading slash and the exact title must match.
                if (menuItemDetail.Route.StartsWith("/") && menuItemDetail.Title == "Papyrus")
                {
                    DeselectMenuItems();
                    ViewModel.CurrentPageName = "Papyrus";
                    ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                    ViewModel.CurrentPageRoute = menuItemDetail.Route;
                    await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<PapyrusFlyoutPage>(menuItemDetail.Route));
                    return;
                }

                if (menuItemDetail.Route.StartsWith("/") && menuItemDetail.Title == "Contact List")
                {
                    DeselectMenuItems();
                    ViewModel.CurrentPageName = "Contact List";
                    ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                    ViewModel.CurrentPageRoute = menuItemDetail.Route;
                    await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<ContactListFlyoutPage>(menuItemDetail.Route));
                    return;
                }

                if (menuItemDetail.Route.StartsWith("/") && menuItemDetail.Title == "Reports/Debriefs")
                {
                    DeselectMenuItems();
                    ViewModel.CurrentPageName = "Reports/Debriefs";
                    ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);
                    ViewModel.CurrentPageRoute = menuItemDetail.Route;
                    await MainPageNavigationWrapper.OpenPageAsync(PagesFactory.ConstructPage<ReportsAndDebriefsPage>(menuItemDetail.Route));
                    return;
                }

                // Remaining in-app routes and mailto links. mailto keeps the current page name;
                // Dashboard clears the stored route, while other items copy CurrentPageName,
                // already updated just above, into PageToReturn.
                if (menuItemDetail.Route.StartsWith("mailto:") || menuItemDetail.Route.StartsWith("/"))
                {
                    ViewModel.ExpandNavMenu(false, false);

                    if (!menuItemDetail.Route.StartsWith("mailto:"))
                    {
                        ViewModel.CurrentPageName = menuItemDetail.Title;
                    }

                    if (menuItemDetail.Title == "Dashboard")
                    {
                        ViewModel.CurrentPageRoute = string.Empty;
                    }
                    else
                    {
                        ViewModel.PageToReturn = ViewModel.CurrentPageName;
                    }

                    ViewModel.SelectMenuItemForSidebarInWebView(ViewModel.CurrentPageName);

                    // Any route containing /res, ignoring case, goes to the RES setup page instead
                    // of to the route itself.
                    if (menuItemDetail.Route.ToLower().Contains("/res"))
                    {
                        NavigateToRESSetupPage(!menuItemDetail.NavigateToBlazorPageOnBackClick);
                        return;
                    }

                    // Feedback opens through the system launcher rather than through the router.
                    if (menuItemDetail.Title.Equals("Feedback"))
                    {
                        await Launcher.OpenAsync(DALVINOR.Inbox.Mobile.UI.Constants.ApplicationRoutes.FEEDBACK);
                        return;
                    }

                    NavigationManager.NavigateTo(menuItemDetail.Route);

                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error side menu item clicked.");

                // Falls back to /dashboard after logging, whichever branch failed.
                NavigationManager.NavigateTo("/dashboard");
            }
        }

        /// <summary>
        /// Clears the stored data and drops the last verification result, so the invalid_grant test
        /// cannot match again on stale information. It then calls MarkExecutionSABREResetScript and
        /// opens the setup page.
        /// </summary>
        private async Task ClearAllSabreCacheAndNavigateToSetNewSabrePassword(NavMenuItemDetails menuItemDetail)
        {
            await SabreCredsViewModel.ClearAllSABREData();
            SabreCredsViewModel.SabreResVerificationInfo = null;
            SabreCredsViewModel.MarkExecutionSABREResetScript();
            NavigateToSabreSetupPage(!menuItemDetail.NavigateToBlazorPageOnBackClick, menuItemDetail.Route);
        }

        /// <summary>
        /// Keeps the app route so the setup flow can return to it, and puts the back-navigation
        /// flag in the URL. Example: true navigates to /sabre/True, because a bool is formatted as
        /// True or False.
        /// </summary>
        private void NavigateToSabreSetupPage(bool navigateToMauiPageOnBackClick, string appRoute)
        {
            ViewModel.SabreRelatedAppRoute = appRoute;
            ViewModel.CurrentPageName = "Sabre password";
            NavigationManager.NavigateTo($"/sabre/{navigateToMauiPageOnBackClick}");
            StateHasChanged();
        }

        /// <summary>
        /// Uses the same URL shape as the other setup page, for example /res/False; unlike that
        /// page, it stores no app route and requests no re-render.
        /// </summary>
        private void NavigateToRESSetupPage(bool navigateToMauiPageOnBackClick)
        {
            ViewModel.CurrentPageName = "RES password";
            NavigationManager.NavigateTo($"/res/{navigateToMauiPageOnBackClick}");
        }

        /// <summary>
        /// For PDF URLs, only the part before the file name is searched, so a keyword that appears
        /// only in the file name does not require credentials. Example: a route ending in
        /// docs/sabre-guide.pdf is searched as ending in docs/ and returns false, while one ending
        /// in sabre/guide.pdf returns true. Every other route is searched in full, ignoring case.
        /// </summary>
        private bool IsAppRequiresSabreCreds(NavMenuItemDetails dashItemDetail)
        {
            if (HttpUrlUtilities.IsPdfFileUrl(dashItemDetail.Route))
            {
                var fileName = Path.GetFileName(new Uri(dashItemDetail.Route).LocalPath);
                var baseFileUrl = dashItemDetail.Route.Replace(fileName, string.Empty);
                return baseFileUrl.ToLower().Contains("reserve") ||
                       baseFileUrl.ToLower().Contains("sabre") ||
                       baseFileUrl.ToLower().Contains("quickflt2");
            }

            return dashItemDetail.Route.ToLower().Contains("reserve") ||
                   dashItemDetail.Route.ToLower().Contains("sabre") ||
                   dashItemDetail.Route.ToLower().Contains("quickflt2");
        }

        /// <summary>
        /// Awaits the view model's sign-out work before switching to /login.
        /// </summary>
        private async Task SignOutAsync()
        {
            await ViewModel.SignOutOperations();
            NavigationManager.NavigateTo("/login");
        }

        /// <summary>
        /// Dispose pattern with a virtual overload that derived layouts can extend.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the messenger registrations and the two static event handlers. The disposing
        /// flag is not read, so the same cleanup runs however it is called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            WeakReferenceMessenger.Default.Unregister<RefreshOfflineNotificationsMessage>(this);
            WeakReferenceMessenger.Default.Unregister<PushNotificationClickedMessage>(this);
            WeakReferenceMessenger.Default.Unregister<NavigationRouteMessage>(this);
            WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
            WeakReferenceMessenger.Default.Unregister<ResponseMessage>(this);
            WeakReferenceMessenger.Default.Unregister<SignOutMessage>(this);
            WeakReferenceMessenger.Default.Unregister<OpenMarketplaceMessage>(this);
            // Application and DeviceDisplay are long-lived, so without these removals they would
            // keep this component reachable after disposal.
            Application.Current!.RequestedThemeChanged -= CurrentRequestedThemeChanged;
            DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
        }

        /// <summary>
        /// Returns the number without units; callers append px. Example with NavBarHeight 56:
        /// offline gives 56 and online gives 112.
        /// </summary>
        private string GetTopPadding(bool isOnline)
        {
            var height = !isOnline ? $"{ViewModel.NavBarHeight}" : $"{2 * ViewModel.NavBarHeight}";
            return height ?? "";
        }

        /// <summary>
        /// Group ids arrive as strings and are parsed to compare with ItemCurrentGroup. A
        /// non-numeric id is logged and yields an empty list, so that group renders nothing.
        /// </summary>
        private List<NavMenuItemData> GetNonSpecificAppsForGroup(string appGroup)
        {
            if (int.TryParse(appGroup, out var applicationGroup))
            {
                return ViewModel.NonSpecificAppGroupInBlazorSidebar.Where(app => app.ItemCurrentGroup == applicationGroup).ToList();
            }

            Logger.LogError($"Error while parsing string application group. Provided appGroup string: {appGroup}");
            return new List<NavMenuItemData>();
        }

        /// <summary>
        /// Cancel action of the update card; it hides the card until IsUpdateAppDialogShown is set
        /// again.
        /// </summary>
        private void CloseUpdateDialog()
        {
            UpdateDialogViewModel.IsUpdateAppDialogShown = false;
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed at each source position so Blazor's diff can match frames
        /// between renders, and every Open call has a matching Close. The body padding is computed
        /// with isOnline false, so it is one nav bar height or zero, and the body id switches
        /// between app-dark and app with the theme.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            bool isDark = ViewModel.UserApplicationConfiguration.IsDark;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");

            // The side menu is built as the swipe area's child content, so swipes over it reach
            // OnSwipe.
            builder.OpenComponent<SwipeArea>(2);
            builder.AddComponentParameter(3, "OnSwipe", new Action<MudBlazor.SwipeDirection>(OnSwipe));
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildSideMenu);
            builder.CloseComponent();

            builder.OpenElement(5, "main");

            builder.OpenComponent<MainLayoutNavigationBar>(6);
            // The navigation bar sends route and menu requests back into GoToRoute and
            // OpenMenuAsync.
            builder.AddComponentParameter(7, "OnGoToRouteClicked", EventCallback.Factory.Create<string>(this, GoToRoute));
            builder.AddComponentParameter(8, "OnOpenMenuClicked", EventCallback.Factory.Create(this, OpenMenuAsync));
            builder.CloseComponent();

            builder.OpenElement(9, "section");
            builder.AddAttribute(10, "class", "body-container");
            builder.AddAttribute(11, "Style", GetBodyPadding(ViewModel.IsNavMenuCollapsed, false));
            builder.AddAttribute(12, "id", isDark ? "app-dark" : "app");
            builder.AddContent(13, Body);
            builder.CloseElement();

            builder.OpenComponent<MudThemeProvider>(14);
            builder.AddComponentParameter(15, "Theme", ViewModel.ActiveTheme);
            builder.AddComponentParameter(16, "IsDarkMode", isDark);
            builder.CloseComponent();

            builder.OpenComponent<MudDialogProvider>(17);
            builder.CloseComponent();

            builder.OpenComponent<MudSnackbarProvider>(18);
            builder.CloseComponent();

            // MudBlazor 7 renders popovers (menus, selects, tooltips) through this provider.
            builder.OpenComponent<MudPopoverProvider>(47);
            builder.CloseComponent();

            // Each of the three cards is rendered only while its flag is set; the reset card's
            // flag is set in SetupResetDialog and cleared in CloseResetDialogueAsync.
            if (UpdateDialogViewModel.IsUpdateAppDialogShown)
            {
                builder.OpenComponent<InformationalCard>(19);
                builder.AddComponentParameter(20, "Title", UpdateDialogViewModel.UpdateDialogTitleText);
                builder.AddComponentParameter(21, "Description", UpdateDialogViewModel.UpdateDialogDescription);
                builder.AddComponentParameter(22, "ButtonText", "Update Now");
                builder.AddComponentParameter(23, "IsCloseButtonVisible", false);
                builder.AddComponentParameter(24, "IsDarkMode", UpdateDialogViewModel.IsDarkTheme);
                builder.AddComponentParameter(25, "ActionButtonClickEvent", EventCallback.Factory.Create(this, UpdateDialogViewModel.OpenApplicationInStoreAsync));
                builder.AddComponentParameter(26, "CancelButtonAction", new Action(CloseUpdateDialog));
                builder.AddComponentParameter(27, "CancelButtonText", UpdateDialogViewModel.UpdateDialogCancelText);
                builder.AddComponentParameter(28, "IsCancelButtonVisible", UpdateDialogViewModel.UpdateDialogCancelVisibility);
                builder.CloseComponent();
            }

            if (FeaturePopupsViewModel.IsNewFeaturesPopupShowing)
            {
                builder.OpenComponent<InformationalCard>(29);
                builder.AddComponentParameter(30, "Title", "Welcome to new Release!");
                builder.AddComponentParameter(31, "Description", "We want to show you a small onboarding that will help you understand the full potential of application even more.");
                builder.AddComponentParameter(32, "ButtonText", "Show me");
                builder.AddComponentParameter(33, "IsCloseButtonVisible", true);
                builder.AddComponentParameter(34, "IsCancelButtonVisible", true);
                builder.AddComponentParameter(35, "CancelButtonText", "Skip");
                builder.AddComponentParameter(36, "IsDarkMode", isDark);
                // Closing the features card marks tooltips as read with a null page, and its
                // action button starts the first tooltip.
                builder.AddComponentParameter(37, "CloseDialogueButtonClickEvent", new Action(() => FeaturePopupsViewModel.MarkAsReadPageTooltipsAsync(null)));
                builder.AddComponentParameter(38, "ActionButtonClickEvent", EventCallback.Factory.Create(this, () => FeaturePopupsViewModel.ShowFirstTooltipAsync()));
                builder.CloseComponent();
            }

            if (NotificationListViewModel.IsResetNotificationsDialogueShown)
            {
                builder.OpenComponent<InformationalCard>(39);
                builder.AddComponentParameter(40, "IsDarkMode", isDark);
                builder.AddComponentParameter(41, "Description", "We found discrepancies in your Inbox. Please select Reset to proceed with further interaction.");
                builder.AddComponentParameter(42, "IsCancelButtonVisible", false);
                builder.AddComponentParameter(43, "ButtonText", "Reset");
                // This parameter takes a plain Action, so the async close runs as a
                // fire-and-forget lambda.
                builder.AddComponentParameter(44, "CloseDialogueButtonClickEvent", new Action(async () => await CloseResetDialogueAsync()));
                builder.AddComponentParameter(45, "ActionButtonClickEvent", EventCallback.Factory.Create(this, ResetNotificationsAsync));
                // The card's title comes from BuildResetDialogTitle instead of a plain string.
                builder.AddComponentParameter(46, "TitleTemplate", (RenderFragment)BuildResetDialogTitle);
                builder.CloseComponent();
            }

            // Closes main, then the outer page div.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds, in order: the overlay, a header with logo, title, manage-apps and close buttons,
        /// then the scrollable block of app items, website links, non-specific groups and personal
        /// items, and finally an underlay. The collapse and theme flags are read once at the top
        /// and choose every CSS class below.
        /// </summary>
        private void BuildSideMenu(RenderTreeBuilder builder)
        {
            bool isCollapsed = ViewModel.IsNavSideMenuCollapsed;
            bool isDark = ViewModel.UserApplicationConfiguration.IsDark;
            string blockTitleClass = isDark ? "menu-block-title-dark" : "menu-block-title-light";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "overlay " + (isCollapsed ? "overlay-side-menu-collapsed" : "overlay-side-menu-normal"));

            builder.OpenElement(2, "div");
            // This padding and the block height below both use the offline nav bar height, that
            // is, one bar.
            builder.AddAttribute(3, "style", "padding-top: " + GetTopPadding(false) + "px;");
            builder.AddAttribute(4, "class", "side-menu " + (isCollapsed ? "side-menu-closed" : "side-menu-opended") + " " + (isDark ? "background-side-menu-dark" : "background-side-menu-light"));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "side-menu-header " + (isDark ? "background-color-dark" : "background-color-light"));
            builder.AddAttribute(7, "style", $"height: {ViewModel.NavBarHeight}px;");

            builder.OpenElement(8, "img");
            builder.AddAttribute(9, "class", "header-icon");
            builder.AddAttribute(10, "src", ViewModel.DalvinorLogoIcon);
            builder.CloseElement();

            AddMenuTitle(builder, 11, "title", ViewModel.SideMenuTitle);

            builder.OpenElement(12, "button");
            builder.AddAttribute(13, "style", "margin-right: 0.5rem;");
            // The button is hidden through a collapse class instead of being left out, so the
            // element stays in the tree.
            builder.AddAttribute(14, "class", "manage-apps-button " + (ViewModel.IsManageAppsButtonVisible ? "" : "collapse"));
            builder.OpenElement(15, "img");
            builder.AddAttribute(16, "class", "header-icon " + ViewModel.IconCssStyle);
            builder.AddAttribute(17, "src", ViewModel.EditIcon);
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ManageAppsAsync));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "style", "margin-left: 0.5rem;");
            builder.OpenElement(21, "img");
            builder.AddAttribute(22, "class", "header-icon " + ViewModel.IconCssStyle);
            builder.AddAttribute(23, "src", ViewModel.MenuCloseIcon);
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavSideMenuAsync));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "menu-items-block");
            // Fills the viewport below one bar, for example calc(100vh - 56px) with NavBarHeight
            // 56; menu-items-block is also the selector that the scroll-to-bottom message targets.
            builder.AddAttribute(27, "style", "height: calc(100vh - " + GetTopPadding(false) + "px);");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "menu-items");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "menu-items-header " + (isCollapsed ? "menu-items-header-collapse" : "menu-items-header-expand"));
            AddMenuTitle(builder, 32, blockTitleClass, ViewModel.AppsMenuTitle);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "menu-items-button");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "menu-items-button-item");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "menu-items-button-title " + (isDark ? "button-title-dark" : "button-title-light"));
            builder.AddContent(39, ViewModel.ManageAppsButtonTitle);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            foreach (var item in ViewModel.AppsGroupItemsInBlazorSidebar)
            {
                // Offline, every app except Dashboard is disabled unless its page was already
                // loaded for offline use.
                AddNavSideMenuItem(builder, 40, item,
                    !ViewModel.IsInternetAvailable && item.Title != "Dashboard" && !PagesFactory.IsOffLinePageAndAlreadyLoaded(item.Route));
            }

            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "personal-items");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "personal-header-shell");
            AddMenuTitle(builder, 45, blockTitleClass, ViewModel.WebsiteExternalLinksTitle);
            builder.CloseElement();

            foreach (var item in ViewModel.WebsiteAndExternalLinksItems)
            {
                // Website and external links are disabled whenever the internet is unavailable.
                AddNavSideMenuItem(builder, 46, item, !ViewModel.IsInternetAvailable);
            }

            builder.CloseElement();

            foreach (var appGroup in ViewModel.NonSpecificGroupsList)
            {
                // The group id is read through the DatasyncClientData base type; a group of any
                // other type makes this cast throw InvalidCastException.
                var groupItems = GetNonSpecificAppsForGroup(((Microsoft.Datasync.Client.DatasyncClientData)appGroup).Id);
                if (groupItems.Count != 0)
                {
                    // Each item gets its own wrapper carrying the group title, so a group with
                    // three items renders three titled blocks.
                    foreach (var item in groupItems)
                    {
                        builder.OpenElement(47, "div");
                        builder.AddAttribute(48, "class", "menu-items");
                        builder.OpenElement(49, "div");
                        builder.AddAttribute(50, "class", "personal-item-shell");
                        AddMenuTitle(builder, 51, blockTitleClass, appGroup.Name);
                        builder.CloseElement();
                        AddNavSideMenuItem(builder, 52, item, !ViewModel.IsInternetAvailable);
                        builder.CloseElement();
                    }
                }
            }

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "personal-items");
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "personal-header-shell");
            AddMenuTitle(builder, 57, blockTitleClass, ViewModel.PersonalMenuTitle);
            builder.CloseElement();

            foreach (var item in ViewModel.PersonalGroupItems)
            {
                AddNavSideMenuItem(builder, 58, item, !ViewModel.IsInternetAvailable);
            }

            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "side-menu-underlay " + (isCollapsed ? "side-menu-underlay-close" : ""));
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Title of the reset card: a warning-coloured MudIcon drawn from inline SVG path markup,
        /// placed next to the heading text in a flex row.
        /// </summary>
        private void BuildResetDialogTitle(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex");

            builder.OpenComponent<MudIcon>(2);
            builder.AddComponentParameter(3, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>");
            builder.AddComponentParameter(4, "Color", MudBlazor.Color.Warning);
            builder.AddComponentParameter(5, "Class", "mr-4");
            builder.CloseComponent();

            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.h5);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Inbox reset is required")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the output in a region, so the inner sequence numbers start at 0 whatever the
        /// caller's position, and one helper can serve several places in the tree.
        /// </summary>
        private static void AddMenuTitle(RenderTreeBuilder builder, int sequence, string cssClass, string? text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", Typo.h5);
            builder.AddComponentParameter(2, "Class", cssClass);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Every side-menu item reports its clicks to ValidateAccessToWebApps, so all items share
        /// the connectivity check and the re-entrancy guard; IsDisabled is worked out by each
        /// caller.
        /// </summary>
        private void AddNavSideMenuItem(RenderTreeBuilder builder, int sequence, NavMenuItemData item, bool isDisabled)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<NavSideMenuItem>(0);
            builder.AddComponentParameter(1, "MenuItemDetail", item);
            builder.AddComponentParameter(2, "OnItemClicked", EventCallback.Factory.Create<NavMenuItemDetails>(this, ValidateAccessToWebApps));
            builder.AddComponentParameter(3, "BadgeIcon", ViewModel.MenuItemBadgeIcon);
            builder.AddComponentParameter(4, "IsDisabled", isDisabled);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
