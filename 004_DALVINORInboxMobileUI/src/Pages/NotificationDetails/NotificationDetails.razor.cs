/*
 * Shows one notification in full, loaded by the id in the route, and lets the user toggle its read
 * and flag state, delete it, step or swipe to its neighbors, and act on links, phone numbers and
 * e-mail addresses in its body. When parameters arrive, the component loads the notification and
 * parses its body into typed elements. It then fetches neighbor ids and the category in background
 * tasks and, for an unread notification, marks it read before finishing. Read, flag and navigation
 * actions go through one shared SemaphoreLocker and reload the notification from the view model
 * afterwards. Messenger registrations and a page-wide pinch zoom enabled through JavaScript last
 * from initialization until Dispose, and the markup is built by hand in BuildRenderTree and its
 * helper render methods.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel.Communication;
using MudBlazor;
using SwipeDirection = MudBlazor.SwipeDirection;

namespace DALVINOR.Inbox.Mobile.UI.Pages.NotificationDetails
{
    /// <summary>
    /// Details page of a single notification
    /// </summary>
    [Route("/notification-list/{SelectedNotificationId}")]
    public class NotificationDetails : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a valueless attribute to every HTML element this class opens, so that style
        /// rules keyed on this attribute match the hand-built markup; child components do not
        /// receive it.
        /// </summary>
        private const string CssScopeAttribute = "b-arqk9hszza";

        /// <summary>
        /// The icon constants are SVG path markup passed as the Icon parameter of MudIcon and
        /// MudIconButton; they are used verbatim and never parsed here.
        /// </summary>
        private const string ClockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>";
        private const string ImportantIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
        private const string FlaggedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14.4 6L14 4H5v17h2v-7h5.6l.4 2h7V6z\"/>";
        private const string NotFlaggedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14 6l-1-2H5v17h2v-7h5l1 2h7V6h-6zm4 8h-4l-1-2H7V6h5l1 2h5v6z\"/>";
        private const string LinkIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3.9 12c0-1.71 1.39-3.1 3.1-3.1h4V7H7c-2.76 0-5 2.24-5 5s2.24 5 5 5h4v-1.9H7c-1.71 0-3.1-1.39-3.1-3.1zM8 13h8v-2H8v2zm9-6h-4v1.9h4c1.71 0 3.1 1.39 3.1 3.1s-1.39 3.1-3.1 3.1h-4V17h4c2.76 0 5-2.24 5-5s-2.24-5-5-5z\"/>";
        private const string PhoneIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20.01 15.38c-1.23 0-2.42-.2-3.53-.56-.35-.12-.74-.03-1.01.24l-1.57 1.97c-2.83-1.35-5.48-3.9-6.89-6.83l1.95-1.66c.27-.28.35-.67.24-1.02-.37-1.11-.56-2.3-.56-3.53 0-.54-.45-.99-.99-.99H4.19C3.65 3 3 3.24 3 3.99 3 13.28 10.73 21 20.01 21c.71 0 .99-.63.99-1.18v-3.45c0-.54-.45-.99-.99-.99z\"/>";
        private const string EmailIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4c-1.1 0-1.99.9-1.99 2L2 18c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2zm0 14H4V8l8 5 8-5v10zm-8-7L4 6h16l-8 5z\"/>";
        private const string WarningIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z\"/>";

        /// <summary>
        /// Shared by NavigateToNotificationAsync, OnReadUnreadNotificationAsync and
        /// OnFlagClickAsync, so these actions all pass through the same lock object.
        /// </summary>
        private readonly SemaphoreLocker _semaphoreLocker = new();
        /// <summary>
        /// Computed once in OnInitializedAsync from the user's configured font size and reused for
        /// every header icon button.
        /// </summary>
        private MudBlazor.Size _iconsSize;
        private bool _disposed;
        private bool _isOfflineModePopupShown;
        /// <summary>
        /// Stays null until the background category fetch started in OnParametersSetAsync
        /// completes, so the render code reads it only through null-conditional access.
        /// </summary>
        private DataSyncNotificationCategoryDto _category;
        /// <summary>
        /// Starts as true, so the page assumes it is online until an
        /// InternetConnectivityChangedMessage reports otherwise.
        /// </summary>
        private bool _isInternetAvailable = true;
        /// <summary>
        /// False while parameters are loading; the read/unread and flag handlers ignore clicks
        /// until it is true again, so they never toggle the empty placeholder or a half-loaded
        /// notification.
        /// </summary>
        private bool _isInitialized;

        [Parameter]
        public string SelectedNotificationId { get; set; }

        /// <summary>
        /// Replaced by each load and refresh, and never null during rendering in the normal flow,
        /// because initialization assigns an empty placeholder before the first render.
        /// </summary>
        public DataSyncNotificationDto SelectedNotification { get; private set; }

        /// <summary>
        /// Holds at most the two ids used here: index 0 is the neighbor to the left (previous) and
        /// index 1 is the one to the right (next). It is null until the background fetch finishes,
        /// and the prev/next bar is not rendered until then.
        /// </summary>
        public List<string> NeighborNotifications { get; private set; }

        /// <summary>
        /// Starts empty so the body loop in RenderNotificationContent has nothing to iterate before
        /// the first parse.
        /// </summary>
        private List<NotificationMessageBodyElement> _bodyElements = [];

        [Inject]
        private NotificationListViewModel ViewModel { get; set; }

        [Inject]
        private MainLayoutViewModel MainLayoutViewModel { get; set; }

        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IWebsiteExternalLinksPagesFactory PagesFactory { get; set; }

        [Inject]
        private NotificationDeleteViewModel DeleteViewModel { get; set; }

        /// <summary>
        /// Runs once per component instance, while OnParametersSetAsync runs again whenever the
        /// route id changes. That is why one-time work, such as messenger registration and enabling
        /// pinch zoom, is done here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _isInitialized = false;

            // Blazor renders once as soon as this method first awaits, and BuildRenderTree reads
            // SelectedNotification.IsRead without a null check, so a placeholder must exist before
            // the JavaScript call below.
            SelectedNotification = new DataSyncNotificationDto();
            _iconsSize = ButtonSizeUtilities.GetCounterSizeByFontSize(ViewModel.UserApplicationConfiguration.FontSize);

            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type. Registering here, rather than in OnParametersSetAsync, keeps it to one
            // registration per instance; Dispose undoes it.
            WeakReferenceMessenger.Default.Register<BlazorPageBackButtonPressedMessage>(this, (_, m) =>
            {
                OnBackIconClick();
            });

            WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, (_, m) =>
            {
                // The connectivity message can arrive off the renderer's context, so the handler
                // is marshalled with InvokeAsync and not awaited, leaving the sender unblocked.
                _ = InvokeAsync(() => OnInternetChangedAsync(m.IsInternetAvailable));
            });

            // Enabled for the whole page lifetime and disabled again in Dispose; OnSwipe relies on
            // the zoom state this allows.
            await JsRuntime.InvokeVoidAsync("enablePinchZoomGlobally");

            _isInitialized = true;
        }

        /// <summary>
        /// Runs after every render, not only the first, so that pre blocks produced for "code" and
        /// "code-wrap" paragraphs of a newly loaded notification are passed to the fitContent
        /// script as well.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await JsRuntime.InvokeVoidAsync("fitContent", ".code-element");
        }

        /// <summary>
        /// Loads the notification named by the route. Because navigating between notifications
        /// keeps the same route template, this runs for each swipe, prev/next tap or post-delete
        /// navigation on the same instance.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Cleared first so read and flag toggles are ignored until the load, including the
            // automatic mark-as-read below, has finished.
            _isInitialized = false;

            if (!string.IsNullOrWhiteSpace(SelectedNotificationId))
            {
                SelectedNotification = await ViewModel.GetNotificationFromListByIdAsync(SelectedNotificationId);

                // Parsing happens before the render request on the next line, so the first visible
                // render already contains the body elements.
                ParseNotificationMessageBody();

                // Forces a render with the loaded subject and body now, instead of waiting for the
                // background fetches and the mark-as-read step.
                StateHasChanged();

                // Neighbor ids and the category are fetched concurrently and not awaited; each
                // task requests its own re-render through InvokeAsync when its data lands, so the
                // prev/next bar and the category avatar appear independently.
                _ = Task.Run(async () =>
                {
                    NeighborNotifications = await ViewModel.GetNotificationNeighborsByIdAsync(SelectedNotificationId);

                    await InvokeAsync(StateHasChanged);
                });

                _ = Task.Run(async () =>
                {
                    _category = await ViewModel.GetCategoryDataAsync(SelectedNotification.NotificationCategoryId);

                    await InvokeAsync(StateHasChanged);
                });

                // Opening an unread notification marks it read. Unlike the two fetches above, this
                // work is awaited, so _isInitialized stays false until the stored state has been
                // written and reloaded.
                if (!SelectedNotification.IsRead)
                {
                    // The flag is set locally first so the view model receives the object already
                    // marked read. The notification is then re-read from the list, so the page
                    // shows the stored state rather than the local edit.
                    await Task.Run(async () =>
                    {
                        // mark notification as read
                        SelectedNotification.IsRead = true;

                        await ViewModel.OnReadUnreadNotificationAsync(SelectedNotification);

                        // refresh selected notification
                        SelectedNotification = await ViewModel.GetNotificationFromListByIdAsync(SelectedNotificationId);
                        await InvokeAsync(StateHasChanged);
                    });
                }
            }

            _isInitialized = true;
        }

        /// <summary>
        /// obtain Notification id from selected notifications list(prev, next, prev - next, next - prev)
        /// </summary>
        /// <param name="index">index number by which the navigation is done : 0 - left from current, 1 - right from current</param>
        public async Task NavigateToNotificationAsync(int index)
        {
            // Example: with NeighborNotifications ["a", "b"], index 1 navigates to
            // "/notification-list/b"; with a null list, an empty list or a null entry at the
            // index, it falls back to the notification list instead.
            await _semaphoreLocker.LockAsync(async () =>
            {
                if (NeighborNotifications == null ||
                    NeighborNotifications.Count == 0 ||
                    NeighborNotifications[index] == null)
                {
                    NavigateToNotificationList();
                }
                else
                {
                    NavigationManager.NavigateTo($"/notification-list/{NeighborNotifications[index]}", false);
                }
            });
        }

        /// <summary>
        /// Method for parsing notification message body into components
        /// </summary>
        private void ParseNotificationMessageBody()
        {
            // With no notification or no body, this returns without touching _bodyElements.
            if (SelectedNotification == null || SelectedNotification.Body == null)
            {
                return;
            }
            // ToList materializes the elements once, so every render iterates the same list
            // instead of re-running the parser.
            _bodyElements = NotificationMessageBodyUtilities.GetElements(SelectedNotification.Body).ToList();
        }

        public async Task OnReadUnreadNotificationAsync()
        {
            // Returns immediately while a load is in progress. Otherwise it flips IsRead locally,
            // persists it through the view model, reloads the notification by id and re-renders.
            await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
            {
                if (!_isInitialized)
                {
                    return;
                }

                // The local object is flipped first because the view model call takes the whole
                // object and stores its current state; the reload afterwards replaces it with what
                // was stored.
                SelectedNotification.IsRead = !SelectedNotification.IsRead;
                // update database and list item
                await ViewModel.OnReadUnreadNotificationAsync(SelectedNotification);
                // refresh after read/unread action
                await RefreshCurrentNotificationAsync();

                await InvokeAsync(StateHasChanged);
            });
        }

        public async Task OnFlagClickAsync()
        {
            // Same sequence as the read toggle: skip while loading, flip IsFlagged, persist
            // through the view model, reload by id, re-render.
            await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
            {
                if (!_isInitialized)
                {
                    return;
                }

                SelectedNotification.IsFlagged = !SelectedNotification.IsFlagged;
                // update database and list item
                await ViewModel.OnNotificationFlaggedUnFlaggedAsync(SelectedNotification);

                // refresh after update flag
                await RefreshCurrentNotificationAsync();

                await InvokeAsync(StateHasChanged);
            });
        }

        public void OnBackIconClick()
        {
            NavigateToNotificationList();
        }

        public void OnPhoneClick(string phoneNumber)
        {
            // On platforms where the MAUI phone dialer is not supported, tapping a phone element
            // does nothing.
            if (PhoneDialer.IsSupported)
            {
                PhoneDialer.Open(phoneNumber);
            }
        }

        public async Task OnSwipe(SwipeDirection direction)
        {
            // While the page is pinch-zoomed, a swipe is ignored, so a finger dragged across
            // zoomed content does not jump to another notification.
            var isZoomed = await JsRuntime.InvokeAsync<bool>("isZoomed");

            if (isZoomed)
            {
                return;
            }

            // Swiping right to left moves to the next neighbor (index 1) and left to right to the
            // previous one (index 0), matching the Next and Prev buttons of the bottom bar; any
            // other direction is ignored.
            switch (direction)
            {
                // swipe right to left
                case SwipeDirection.RightToLeft:
                    await NavigateToNotificationAsync(1);
                    break;
                // swipe left to right
                case SwipeDirection.LeftToRight:
                    await NavigateToNotificationAsync(0);
                    break;
            }
        }

        /// <summary>
        /// Method is required to refresh object on data modification like: read/unread / flag actions
        /// </summary>
        private async Task RefreshCurrentNotificationAsync()
        {
            // Uses GetNotificationByIdAsync rather than the list lookup used in
            // OnParametersSetAsync. A null result keeps the current object, so a failed lookup
            // leaves the page showing the locally toggled state.
            var currentNotification = await ViewModel.GetNotificationByIdAsync(SelectedNotificationId);

            if (currentNotification != null)
            {
                SelectedNotification = currentNotification;
            }
        }

        private void NavigateToNotificationList()
        {
            NavigationManager.NavigateTo("/notification-list", false);
        }

        private void NavigateToSelectedNotification(string notificationId)
        {
            NavigationManager.NavigateTo($"/notification-list/{notificationId}", false);
        }

        private void OpenDeleteConfirmation()
        {
            // The delete view model works on a list of notifications; here that list always holds
            // just the one shown.
            var list = new List<DataSyncNotificationDto> { SelectedNotification };

            DeleteViewModel.OpenDeleteConfirmation(list);

            StateHasChanged();
        }

        private void CloseDeleteConfirmation()
        {
            DeleteViewModel.CloseDeleteConfirmation();

            StateHasChanged();
        }

        private async Task DeleteConfirmedAsync()
        {
            // The dialog is hidden before the deletion runs. After deleting, the list is pushed
            // and refreshed before navigating, so the next page sees data without the deleted
            // item.
            DeleteViewModel.HideConfirmation();

            await DeleteViewModel.DeleteConfirmedAsync();
            await ViewModel.PushNotificationsAsync();
            await ViewModel.RefreshNotificationsListViewAsync(false);

            // The neighbor ids were fetched before the delete, so they still describe the items
            // around the removed one. The previous neighbor is tried first, then the next one,
            // then the list. For example, ["", "b"] skips the blank first entry and opens "b",
            // while ["", ""] goes to the list.
            SelectedNotificationId = NeighborNotifications.Count > 0 ? NeighborNotifications[0] : string.Empty;

            if (!string.IsNullOrWhiteSpace(SelectedNotificationId))
            {
                NavigateToSelectedNotification(SelectedNotificationId);
                return;
            }

            // Reached only when the previous neighbor was missing or blank.
            SelectedNotificationId = NeighborNotifications.Count > 1 ? NeighborNotifications[1] : string.Empty;

            if (!string.IsNullOrWhiteSpace(SelectedNotificationId))
            {
                NavigateToSelectedNotification(SelectedNotificationId);
                return;
            }

            // No usable neighbor remains, so the user returns to the notification list.
            NavigateToNotificationList();
        }

        private async Task OnEmailClickAsync(string mailTo)
        {
            // Opens the platform composer with only the recipient filled in and a plain-text body
            // format; when composing is not supported, nothing happens.
            if (Email.Default.IsComposeSupported)
            {
                var message = new EmailMessage
                {
                    BodyFormat = EmailBodyFormat.PlainText,
                    To = new List<string>
                    {
                        mailTo
                    }
                };

                await Email.Default.ComposeAsync(message);
            }
        }

        private async Task NavigateToRouteAsync(string route)
        {
            // Offline, a route opens only if the factory reports an offline page for it that is
            // already loaded; otherwise the offline popup is shown. The handler comes from an
            // EventCallback bound to this component, so Blazor re-renders after it returns and the
            // popup appears without an explicit StateHasChanged.
            if (!_isInternetAvailable &&
                !PagesFactory.IsOffLinePageAndAlreadyLoaded(route))
            {
                OpenOfflineModePopup();
                return;
            }

            // Routes accepted by this layout view model check are not opened here. A
            // NavigationRouteMessage carrying the route, the title looked up from
            // ApplicationRoutes and a request to return to the Blazor page on back is sent
            // instead, and its recipients handle the navigation.
            if (MainLayoutViewModel.IsAppFromTypeOneBrowser(route))
            {
                var name = ApplicationRoutes.GetNameByRoute(route);
                var navigateDetails = new NavMenuItemDetails
                {
                    Route = route,
                    Title = name,
                    NavigateToBlazorPageOnBackClick = true
                };

                WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(navigateDetails));
                return;
            }

            // Every other route opens as a modal MAUI page built by the factory, pushed on the
            // current main page's navigation stack.
            await Application.Current.MainPage.Navigation.PushModalAsync(PagesFactory.ConstructPage<ExternalLinksPage>(route));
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
                    // Reverses the pinch-zoom enabling done in OnInitializedAsync. The call is not
                    // awaited because Dispose is synchronous.
                    _ = JsRuntime.InvokeVoidAsync("disablePinchZoomGlobally");

                    // Unregistering stops the messenger from invoking handlers on a page that has
                    // been disposed.
                    WeakReferenceMessenger.Default.Unregister<BlazorPageBackButtonPressedMessage>(this);
                    WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
                    WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                }

                _disposed = true;
            }
        }

        private async Task OnInternetChangedAsync(bool isInternetAvailable)
        {
            // Only a reconnect closes the popup. Losing the connection just records the state, and
            // the popup appears only when the user taps a link that needs the network.
            _isInternetAvailable = isInternetAvailable;

            if (_isInternetAvailable)
            {
                await CloseOfflineModePopupAsync();
            }
        }

        private async Task CloseOfflineModePopupAsync()
        {
            _isOfflineModePopupShown = false;
            // Routed through InvokeAsync because this runs both from the connectivity message and
            // from the popup's own buttons.
            await InvokeAsync(StateHasChanged);
        }

        private void OpenOfflineModePopup()
        {
            // No render request here, because the only caller is a link click handled through an
            // EventCallback, which re-renders afterwards.
            _isOfflineModePopupShown = true;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals per source position, as Blazor's diffing
            // expects; each helper render method uses its own range, so they never collide within
            // one builder.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScopeAttribute);

            builder.OpenComponent<NotificationSelectionAppBar>(2);
            // The app bar receives the read state of the current notification, which is why the
            // placeholder from OnInitializedAsync must exist before the first render.
            builder.AddComponentParameter(3, "IsSelected", SelectedNotification.IsRead);
            builder.AddComponentParameter(4, "BackIconAction", (Action)OnBackIconClick);
            builder.AddComponentParameter(5, "DeleteIconAction", (Action)OpenDeleteConfirmation);
            // The app bar parameter is a plain Action, so the async toggle is wrapped in a lambda
            // whose task the caller does not await.
            builder.AddComponentParameter(6, "ReadUnreadIconAction", (Action)(async () => await OnReadUnreadNotificationAsync()));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(appBarBuilder =>
            {
                appBarBuilder.OpenComponent<MudText>(8);
                appBarBuilder.AddComponentParameter(9, "Class", "ml-2 mr-3 text-white");
                appBarBuilder.AddComponentParameter(10, "Typo", Typo.h5);
                appBarBuilder.AddComponentParameter(11, "id", "title-text");
                appBarBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddContent(13, "Inbox");
                }));
                appBarBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(14, "section");
            builder.AddAttribute(15, CssScopeAttribute);
            builder.OpenComponent<MudMainContent>(16);
            builder.AddComponentParameter(17, "Class", "content-container");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<SwipeArea>(19);
                // The swipe area calls back with a MudBlazor direction, and each call is forwarded
                // to OnSwipe, which checks the zoom state first.
                contentBuilder.AddComponentParameter(20, "OnSwipe", new Action<MudBlazor.SwipeDirection>(async direction => await OnSwipe(direction)));
                contentBuilder.AddAttribute(21, "ChildContent", (RenderFragment)RenderSwipeAreaContent);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderSwipeAreaContent(RenderTreeBuilder builder)
        {
            // The card is rendered only once Subject is non-null, so a placeholder whose Subject
            // is still null shows no card while loading.
            if (SelectedNotification != null && SelectedNotification.Subject != null)
            {
                builder.OpenComponent<MudCard>(30);
                builder.AddComponentParameter(31, "Outlined", false);
                builder.AddComponentParameter(32, "Square", true);
                builder.AddComponentParameter(33, "Elevation", 0);
                builder.AddAttribute(34, "ChildContent", (RenderFragment)RenderNotificationCard);
                builder.CloseComponent();
            }

            // The prev/next bar waits for the background neighbor fetch. Its buttons map Prev to
            // index 0 and Next to index 1, just like the swipe directions.
            if (NeighborNotifications != null)
            {
                builder.OpenComponent<PrevNextAppBar>(35);
                builder.AddComponentParameter(36, "Class", "bottom-navigation");
                builder.AddComponentParameter(37, "IsDarkTheme", MainLayoutViewModel.UserApplicationConfiguration.IsDark);
                builder.AddComponentParameter(38, "FontSize", MainLayoutViewModel.UserApplicationConfiguration.FontSize);
                builder.AddComponentParameter(39, "PrevIconAction", (Action)(async () => await NavigateToNotificationAsync(0)));
                builder.AddComponentParameter(40, "NextIconAction", (Action)(async () => await NavigateToNotificationAsync(1)));
                builder.CloseComponent();
            }

            // The delete dialog's visibility lives in the delete view model;
            // OpenDeleteConfirmation and CloseDeleteConfirmation change it and then re-render this
            // page.
            if (DeleteViewModel.IsDeleteConfirmationDialogueShown)
            {
                builder.OpenComponent<InformationalCard>(41);
                builder.AddComponentParameter(42, "IsDarkMode", MainLayoutViewModel.UserApplicationConfiguration.IsDark);
                builder.AddComponentParameter(43, "Title", DeleteViewModel.DeleteConfirmTitle);
                builder.AddComponentParameter(44, "Description", DeleteViewModel.DeleteConfirmDescription);
                builder.AddComponentParameter(45, "IsCancelButtonVisible", true);
                builder.AddComponentParameter(46, "ButtonText", DeleteViewModel.DeleteButtonText);
                builder.AddComponentParameter(47, "CancelButtonAction", (Action)CloseDeleteConfirmation);
                builder.AddComponentParameter(48, "CloseDialogueButtonClickEvent", (Action)CloseDeleteConfirmation);
                // Created with this component as receiver, so Blazor re-renders the page after the
                // delete finishes. Navigation normally replaces the view anyway.
                builder.AddComponentParameter(49, "ActionButtonClickEvent", EventCallback.Factory.Create(this, DeleteConfirmedAsync));
                builder.CloseComponent();
            }

            // Shown when an offline tap hits a route that cannot open offline. Both of its buttons
            // only close it; nothing is retried.
            if (_isOfflineModePopupShown)
            {
                builder.OpenComponent<InformationalCard>(50);
                builder.AddComponentParameter(51, "IsDarkMode", MainLayoutViewModel.UserApplicationConfiguration.IsDark);
                builder.AddComponentParameter(52, "Description", "Links will become active as soon as you are back online");
                builder.AddComponentParameter(53, "IsCancelButtonVisible", false);
                builder.AddComponentParameter(54, "ButtonText", "Ok");
                builder.AddComponentParameter(55, "CloseDialogueButtonClickEvent", (Action)(async () => await CloseOfflineModePopupAsync()));
                builder.AddComponentParameter(56, "ActionButtonClickEvent", EventCallback.Factory.Create(this, async () => await CloseOfflineModePopupAsync()));
                builder.AddAttribute(57, "TitleTemplate", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.OpenElement(58, "div");
                    titleBuilder.AddAttribute(59, "class", "d-flex");
                    titleBuilder.AddAttribute(60, CssScopeAttribute);
                    titleBuilder.OpenComponent<MudIcon>(61);
                    titleBuilder.AddComponentParameter(62, "Icon", WarningIcon);
                    titleBuilder.AddComponentParameter(63, "Color", MudBlazor.Color.Warning);
                    titleBuilder.AddComponentParameter(64, "Class", "mr-4");
                    titleBuilder.CloseComponent();
                    titleBuilder.OpenComponent<MudText>(65);
                    titleBuilder.AddComponentParameter(66, "Typo", Typo.h5);
                    titleBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(68, "You are offline");
                    }));
                    titleBuilder.CloseComponent();
                    titleBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        private void RenderNotificationCard(RenderTreeBuilder builder)
        {
            // The dark or light theme flag is read once per render and picks the header and
            // content background classes.
            var isDark = MainLayoutViewModel.UserApplicationConfiguration.IsDark;

            builder.OpenComponent<MudCardHeader>(70);
            builder.AddComponentParameter(71, "Class", "card-header " + (isDark ? "card-header-background-color-dark" : "card-header-background-color-light"));
            builder.AddAttribute(72, "CardHeaderContent", (RenderFragment)RenderNotificationHeader);
            builder.CloseComponent();

            builder.OpenComponent<MudCardContent>(73);
            builder.AddComponentParameter(74, "Class", isDark ? "notification-section-background-color-dark" : "notification-section-background-color-light");
            builder.AddAttribute(75, "ChildContent", (RenderFragment)RenderNotificationContent);
            builder.CloseComponent();
        }

        private void RenderNotificationHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(80, "section");
            builder.AddAttribute(81, "class", "card-header-items pt-2 pb-2");
            builder.AddAttribute(82, CssScopeAttribute);

            // The clock icon in the header appears whenever the body parser reports an incident,
            // independently of the incident element rendered inside the body.
            if (NotificationMessageBodyUtilities.BodyContainsIncident(SelectedNotification.Body))
            {
                builder.OpenComponent<MudIconButton>(83);
                builder.AddComponentParameter(84, "Size", _iconsSize);
                builder.AddComponentParameter(85, "Icon", ClockIcon);
                builder.AddComponentParameter(86, "Color", MudBlazor.Color.Warning);
                builder.AddComponentParameter(87, "Class", "details-icon pa-0 mr-1 mt-1");
                builder.AddComponentParameter(88, "id", "delayed-icon");
                builder.CloseComponent();
            }

            // Only High priority gets the important icon; every other priority renders without it.
            if (SelectedNotification.Priority == NotificationsPriorityType.High)
            {
                builder.OpenComponent<MudIconButton>(89);
                builder.AddComponentParameter(90, "Size", _iconsSize);
                builder.AddComponentParameter(91, "Icon", ImportantIcon);
                builder.AddComponentParameter(92, "Color", MudBlazor.Color.Error);
                builder.AddComponentParameter(93, "Class", "details-icon pa-0 mr-2 mt-1");
                builder.AddComponentParameter(94, "id", "important-icon");
                builder.CloseComponent();
            }

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "text-container");
            builder.AddAttribute(97, CssScopeAttribute);
            builder.OpenComponent<MudText>(98);
            builder.AddComponentParameter(99, "Typo", Typo.h5);
            builder.AddComponentParameter(100, "Class", "overflow-ellipsis bold-text");
            builder.AddComponentParameter(101, "Color", MudBlazor.Color.Inherit);
            builder.AddComponentParameter(102, "id", "subject-text");
            builder.AddAttribute(103, "ChildContent", (RenderFragment)(subjectBuilder =>
            {
                subjectBuilder.AddContent(104, SelectedNotification?.Subject);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // The flag state picks the icon, its color and the element id together, so all three
            // always agree.
            var isFlagged = SelectedNotification.IsFlagged;

            builder.OpenComponent<MudIconButton>(105);
            builder.AddComponentParameter(106, "Icon", isFlagged ? FlaggedIcon : NotFlaggedIcon);
            builder.AddComponentParameter(107, "Color", isFlagged ? MudBlazor.Color.Error : MudBlazor.Color.Default);
            builder.AddComponentParameter(108, "Class", "details-icon pa-0 mt-1");
            builder.AddComponentParameter(109, "Size", _iconsSize);
            // Clicking runs OnFlagClickAsync, which ignores the click while parameters are
            // loading.
            builder.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFlagClickAsync));
            builder.AddComponentParameter(111, "id", isFlagged ? "flag-icon-selected" : "flag-icon");
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void RenderNotificationContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(120, "section");
            builder.AddAttribute(121, "class", "card-header-items mb-4");
            builder.AddAttribute(122, CssScopeAttribute);

            builder.OpenComponent<MudAvatar>(123);
            builder.AddComponentParameter(124, "Color", MudBlazor.Color.Primary);
            builder.AddComponentParameter(125, "Class", "notification-icon mr-4");
            // Until the category arrives, the null-conditional values render empty, giving
            // "background-color: ; color: ", so the avatar uses its default colors at first.
            builder.AddComponentParameter(126, "style", $"background-color: {_category?.CategoryBackgroundColor}; color: {_category?.CategoryTextColor}");
            builder.AddComponentParameter(127, "id", "category-icon");
            builder.AddAttribute(128, "ChildContent", (RenderFragment)(avatarBuilder =>
            {
                avatarBuilder.OpenComponent<MudText>(129);
                avatarBuilder.AddComponentParameter(130, "Typo", Typo.caption);
                avatarBuilder.AddAttribute(131, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddContent(132, _category?.CategoryIcon);
                }));
                avatarBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "text-container");
            builder.AddAttribute(135, "id", "category-container");
            builder.AddAttribute(136, CssScopeAttribute);
            builder.OpenComponent<MudText>(137);
            builder.AddComponentParameter(138, "Typo", Typo.h5);
            builder.AddComponentParameter(139, "Class", "overflow-ellipsis bold-text");
            builder.AddComponentParameter(140, "Color", MudBlazor.Color.Inherit);
            builder.AddComponentParameter(141, "id", "category-text");
            builder.AddAttribute(142, "ChildContent", (RenderFragment)(nameBuilder =>
            {
                nameBuilder.AddContent(143, _category?.Name);
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(144, "section");
            builder.AddAttribute(145, "class", "action-container");
            builder.AddAttribute(146, CssScopeAttribute);
            builder.OpenComponent<MudText>(147);
            builder.AddComponentParameter(148, "Typo", Typo.h6);
            builder.AddComponentParameter(149, "Color", MudBlazor.Color.Tertiary);
            builder.AddComponentParameter(150, "Class", "date");
            builder.AddAttribute(151, "ChildContent", (RenderFragment)(dateBuilder =>
            {
                // The received date is formatted by DateFormatUtilities on every render, not
                // stored.
                dateBuilder.AddContent(152, DateFormatUtilities.FormatDateLong(SelectedNotification.WhenReceived));
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(153, "section");
            builder.AddAttribute(154, "id", "notification-body-elements");
            builder.AddAttribute(155, "class", "mb-10");
            builder.AddAttribute(156, CssScopeAttribute);

            // Each element gets its own wrapper section with the same sequence numbers. Without
            // keys, Blazor matches wrappers by position when the element list changes.
            foreach (var element in _bodyElements)
            {
                builder.OpenElement(157, "section");
                builder.AddAttribute(158, "class", "mb-4");
                builder.AddAttribute(159, CssScopeAttribute);
                RenderBodyElement(builder, element);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderBodyElement(RenderTreeBuilder builder, NotificationMessageBodyElement element)
        {
            // Dispatch on element type. Incident renders a warning-styled row, links and buttons
            // open routes, phone and e-mail launch the platform actions, Line draws a divider and
            // caption, two paragraph styles become pre blocks, and everything else becomes plain
            // text.
            if (element.Type == NotificationMessageBodyElementType.Incident)
            {
                builder.OpenElement(200, "div");
                builder.AddAttribute(201, "class", "element-content");
                builder.AddAttribute(202, "style", "background: var(--warning-dark); border: 1px solid var(--warning-dark); border-radius: 4px; padding: 4px 10px 4px 10px;");
                builder.AddAttribute(203, CssScopeAttribute);
                builder.OpenComponent<MudIcon>(204);
                builder.AddComponentParameter(205, "Icon", ClockIcon);
                builder.AddComponentParameter(206, "Color", MudBlazor.Color.Inherit);
                builder.AddComponentParameter(207, "Style", "color: var(--textPrimary)");
                builder.AddComponentParameter(208, "Size", MudBlazor.Size.Medium);
                builder.AddComponentParameter(209, "Class", "mr-2 details-icon");
                builder.CloseComponent();
                builder.OpenComponent<MudText>(210);
                builder.AddComponentParameter(211, "Typo", Typo.h5);
                builder.AddComponentParameter(212, "Color", MudBlazor.Color.Inherit);
                builder.AddComponentParameter(213, "Style", "color: var(--textPrimary)");
                builder.AddAttribute(214, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(215, element.Display);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (element.Type is NotificationMessageBodyElementType.Hyperlink or NotificationMessageBodyElementType.PdfHyperlink)
            {
                // Hyperlink and PdfHyperlink share one rendering. The closure captures this
                // element, so each link opens its own Href through the offline and route checks in
                // NavigateToRouteAsync.
                builder.OpenComponent<MudLink>(220);
                builder.AddComponentParameter(221, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await NavigateToRouteAsync(element.Href)));
                builder.AddComponentParameter(222, "Underline", Underline.None);
                builder.AddAttribute(223, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    RenderIconWithText(linkBuilder, LinkIcon, Typo.h6, element.Display);
                }));
                builder.CloseComponent();
            }
            else if (element.Type == NotificationMessageBodyElementType.Button)
            {
                // A button element takes the same route path as a hyperlink; only its look
                // differs: an outlined primary button with the text in h6.
                builder.OpenComponent<MudButton>(230);
                builder.AddComponentParameter(231, "Variant", Variant.Outlined);
                builder.AddComponentParameter(232, "Color", MudBlazor.Color.Primary);
                builder.AddComponentParameter(233, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await NavigateToRouteAsync(element.Href)));
                builder.AddAttribute(234, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenElement(235, "div");
                    buttonBuilder.AddAttribute(236, "class", "mud-button-content");
                    buttonBuilder.AddAttribute(237, CssScopeAttribute);
                    buttonBuilder.OpenComponent<MudText>(238);
                    buttonBuilder.AddComponentParameter(239, "Typo", Typo.h6);
                    buttonBuilder.AddAttribute(240, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(241, element.Display);
                    }));
                    buttonBuilder.CloseComponent();
                    buttonBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            else if (element.Type == NotificationMessageBodyElementType.Phone)
            {
                // The Href of a phone element is handed to the dialer as the number, while Display
                // is only the visible text.
                builder.OpenComponent<MudLink>(250);
                builder.AddComponentParameter(251, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPhoneClick(element.Href)));
                builder.AddAttribute(252, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    RenderIconWithText(linkBuilder, PhoneIcon, Typo.h5, element.Display);
                }));
                builder.CloseComponent();
            }
            else if (element.Type == NotificationMessageBodyElementType.Email)
            {
                // The Href of an e-mail element becomes the single recipient of the composed
                // message.
                builder.OpenComponent<MudLink>(260);
                builder.AddComponentParameter(261, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEmailClickAsync(element.Href)));
                builder.AddAttribute(262, "ChildContent", (RenderFragment)(linkBuilder =>
                {
                    RenderIconWithText(linkBuilder, EmailIcon, Typo.h5, element.Display);
                }));
                builder.CloseComponent();
            }
            else if (element.Type == NotificationMessageBodyElementType.Line)
            {
                // A Line element is a divider followed by its text in bold.
                builder.OpenComponent<MudDivider>(270);
                builder.CloseComponent();
                builder.OpenComponent<MudText>(271);
                builder.AddComponentParameter(272, "Class", "line-text bold-text mt-2");
                builder.AddComponentParameter(273, "Typo", Typo.h5);
                builder.AddAttribute(274, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    // ToLower uses the current culture. A null Display yields null content, so
                    // only the divider is visible.
                    textBuilder.AddContent(275, element.Display?.ToLower());
                }));
                builder.CloseComponent();
            }
            else if (element.Type == NotificationMessageBodyElementType.Paragraph && element.Style == "code")
            {
                // The style comparison is exact and case-sensitive, so a paragraph styled "Code"
                // falls through to the plain text branch.
                builder.OpenElement(280, "pre");
                builder.AddAttribute(281, "class", "code-element");
                builder.AddAttribute(282, CssScopeAttribute);
                builder.AddContent(283, element.Display);
                builder.CloseElement();
            }
            else if (element.Type == NotificationMessageBodyElementType.Paragraph && element.Style == "code-wrap")
            {
                // Same as the "code" block with the extra code-wrap class; both carry
                // code-element, the class passed to fitContent after each render.
                builder.OpenElement(284, "pre");
                builder.AddAttribute(285, "class", "code-element code-wrap");
                builder.AddAttribute(286, CssScopeAttribute);
                builder.AddContent(287, element.Display);
                builder.CloseElement();
            }
            else
            {
                // The fallback covers paragraphs with any other style and any type not matched
                // above; all of them render as subtitle2 text.
                builder.OpenComponent<MudText>(290);
                builder.AddComponentParameter(291, "Typo", Typo.subtitle2);
                builder.AddComponentParameter(292, "id", "details-body");
                builder.AddAttribute(293, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(294, element.Display);
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Shared layout for link, phone and e-mail elements: a medium primary-colored icon
        /// followed by the text in the given typography. It is static because it uses only its
        /// arguments and the scope constant.
        /// </summary>
        private static void RenderIconWithText(RenderTreeBuilder builder, string icon, Typo typo, string text)
        {
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "element-content");
            builder.AddAttribute(302, CssScopeAttribute);
            builder.OpenComponent<MudIcon>(303);
            builder.AddComponentParameter(304, "Icon", icon);
            builder.AddComponentParameter(305, "Color", MudBlazor.Color.Primary);
            builder.AddComponentParameter(306, "Size", MudBlazor.Size.Medium);
            builder.AddComponentParameter(307, "Class", "mr-2 details-icon");
            builder.CloseComponent();
            builder.OpenComponent<MudText>(308);
            builder.AddComponentParameter(309, "Typo", typo);
            builder.AddAttribute(310, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(311, text);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
