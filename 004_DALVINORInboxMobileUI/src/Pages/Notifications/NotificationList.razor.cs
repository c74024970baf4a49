using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.Notifications.Filters;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Size = MudBlazor.Size;
using Color = MudBlazor.Color;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Notifications;
/// <summary>
/// Represents the main event list page in the application.
/// </summary>
/// <seealso cref="Microsoft.AspNetCore.Components.ComponentBase" />
[Microsoft.AspNetCore.Components.Route("/notification-list")] // Enables client-side routing with no reload
public class NotificationList : ComponentBase, IDisposable
{
    #region Private Fields

    /// <summary>
    /// The list's top margin is NavBarHeight times the multiplier. With NavBarHeight 60, that gives
    /// 120px online and 180px with the offline multiplier.
    /// </summary>
    private const int ON_LINE_MARGIN_TOP_MULTIPLIER = 2;
    private const int OFF_LINE_MARGIN_TOP_MULTIPLIER = 3;
    private bool _disposed = false;
    private bool _showList;
    private bool _pendingNotificationOperationsPresent;
    private bool _isFirstPageLoad = true;
    private int _marginTopMultiplier = ON_LINE_MARGIN_TOP_MULTIPLIER;
    private Size _counterSize;
    /// <summary>
    /// Two locks with different roles. _semaphoreLocker guards init, flagging and select-all.
    /// _semaphoreSlim (one slot) lets only one next-page fetch run at a time, and later scroll
    /// triggers wait for it.
    /// </summary>
    private readonly SemaphoreLocker _semaphoreLocker = new();
    private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);

    #endregion Private Fields

    #region injections

    [Inject] private INotificationsSelectionService NotificationsSelectionService { get; set; } = default!;

    [Inject] private NotificationListViewModel ViewModel { get; set; } = default!;

    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;

    [Inject] private NavigationManager NavigationManager { get; set; } = default!;

    [Inject] public ILogger Logger { get; set; } = default!;

    [Inject] public MainLayoutViewModel MainLayoutViewModel { get; set; } = default!;

    [Inject] private NotificationDeleteViewModel DeleteViewModel { get; set; } = default!;

    [Inject] private IInternetStateProvider InternetState { get; set; } = default!;

    #endregion injections

    private bool IsAllSelected
    {
        // The setter is deliberately empty. The checkbox binding at 514 can write to it, but the
        // value is always recomputed from the selection service against
        // TotalNotificationsByFilter.
        get => NotificationsSelectionService.IsAllNotificationsSelected(ViewModel.TotalNotificationsByFilter);
        set { }
    }

    private long SelectedNotificationCounter => NotificationsSelectionService.GetSelectedNotificationCount();

    #region Override methods

    protected override async Task OnInitializedAsync()
    {
        ViewModel.NotificationsList?.Clear();
        SubscribeToMessages();

        ViewModel.OnNotificationsReset += ReloadNotificationsOnResetAsync;
        ViewModel.BeforeClearOfflineNotifications += ShowLoader;

        ViewModel.SetUserConfigurationFromPreferences();

        _counterSize = ButtonSizeUtilities.GetCounterSizeByFontSize(ViewModel.UserApplicationConfiguration.FontSize);
        _marginTopMultiplier = ON_LINE_MARGIN_TOP_MULTIPLIER;

        // This call is not awaited, so the first render happens before notifications are pulled.
        // _showList stays false until the pull finishes.
        InitNotificationListAsync();
    }

    private async Task ReloadNotificationsOnResetAsync()
    {
        await InitNotificationListAsync();
        HideLoader();
    }

    private void ShowLoader()
    {
        _pendingNotificationOperationsPresent = true;
        StateHasChanged();
    }

    private void HideLoader()
    {
        _pendingNotificationOperationsPresent = false;
        StateHasChanged();
    }

    private void SubscribeToMessages()
    {
        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type. The checks keep repeated calls harmless.
        if (!WeakReferenceMessenger.Default.IsRegistered<InternetConnectivityChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, InternetConnectivityChangedMessageHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<PushNotificationClickedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<PushNotificationClickedMessage>(this, PushNotificationClickedMessageHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<RefreshInboxNotificationsListMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<RefreshInboxNotificationsListMessage>(this, RefreshOfflineNotificationMessageHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<NotificationPageStateHasChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<NotificationPageStateHasChangedMessage>(this, async (_, _) =>
            {
                // Messages can arrive off the renderer's thread, so rendering goes through
                // InvokeAsync.
                await InvokeAsync(StateHasChanged);
            });
        }
    }

    /// <summary>
    /// The method is async void because the messenger's handler delegate returns void. No caller
    /// can observe its exceptions.
    /// </summary>
    private async void InternetConnectivityChangedMessageHandler(object recipient, InternetConnectivityChangedMessage message)
    {
        await InvokeAsync(StateHasChanged);
        // The list is reloaded only when connectivity returns while the offline layout multiplier
        // is in effect. The multiplier is then switched back to the online value.
        if (message.IsInternetAvailable && _marginTopMultiplier == OFF_LINE_MARGIN_TOP_MULTIPLIER)
        {
            await InitNotificationListAsync();
            _marginTopMultiplier = ON_LINE_MARGIN_TOP_MULTIPLIER;
        }

        await InvokeAsync(StateHasChanged);
    }

    private async void PushNotificationClickedMessageHandler(object recipient, PushNotificationClickedMessage message)
    {
        await InitNotificationListAsync();
    }

    private async void RefreshOfflineNotificationMessageHandler(object recipient, RefreshInboxNotificationsListMessage message)
    {
        await InitNotificationListAsync();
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
                // Unregistering stops messages from reaching a disposed component.
                WeakReferenceMessenger.Default.Unregister<RefreshInboxNotificationsListMessage>(this);
                WeakReferenceMessenger.Default.Unregister<InternetConnectivityChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<PushNotificationClickedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<NotificationPageStateHasChangedMessage>(this);
            }

            _disposed = true;
        }
    }

    private async Task NavigateToNotificationDetailsFromPushAsync()
    {
        // The tapped id is cleared after navigating, so a later init does not reopen the same
        // push.
        if (!string.IsNullOrEmpty(ViewModel.TappedPushNotificationId))
        {
            await NavigateToNotificationDetailsFromPushAsync(ViewModel.TappedPushNotificationId);
            ViewModel.ResetTappedPushNotificationId();
        }
    }
    #endregion Override methods

    #region Public methods/events
    public async Task FetchNotificationsAsync(bool isObservableTargetReached)
    {
        try
        {
            await _semaphoreSlim.WaitAsync();
            // Only later pages are loaded here. The first page comes from
            // InitNotificationListAsync, so an empty list does not trigger a fetch.
            if (ViewModel.NotificationsList.Count > 0)
            {
                await Task.Run(ViewModel.AddNextPageElementsToNotificationListAsync);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error fetching notifications.", nameof(FetchNotificationsAsync));
        }
        finally
        {
            _semaphoreSlim.Release();
        }
    }

    public async Task OnNotificationFlaggedUnFlaggedAsync(DataSyncNotificationDto notification)
    {
        await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
        {
            await Task.Run(async () => await ViewModel.OnNotificationFlaggedUnFlaggedAsync(notification));
            await InvokeAsync(StateHasChanged);
        });
    }

    private async Task OnBulkReadUnreadClickedAsync()
    {
        // A bulk read/unread is ignored while another bulk operation shows the loader, which
        // prevents double submission.
        if (!_pendingNotificationOperationsPresent)
        {
            await ShowPendingBulkOperationsLoaderAsync();
            // The online state is refreshed before the operation, so the sync path matches the
            // current connectivity.
            await InternetState.InvalidateOnlineStateAsync();
            await Task.Run(async () => await ViewModel.OnReadUnreadNotifications(IsAllSelected));
            await HidePendingBulkOperationsLoaderAsync();
        }
    }

    private async Task InitNotificationListAsync()
    {
        // The order matters. The list is pulled and rendered first so it shows early. Push-tap
        // navigation, the important-items dialog and category loading follow.
        // InboxInitializedMessage is sent last, carrying the current route.
        await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
        {
            await Task.Run(async () =>
            {
                await ViewModel.PullNotificationsAsync();
                await ViewModel.RefreshNotificationsListViewAsync();
                // This is set inside Task.Run, so the change is only drawn by the InvokeAsync
                // render that follows.
                _showList = true;
            });
            await InvokeAsync(StateHasChanged);

            await Task.Run(async () =>
            {
                await CheckTappedPushNotifications();
                await ViewModel.OpenUnseenImportantNotificationsDialogAsync();
                // Categories and subcategories are pulled in parallel. Both must finish before the
                // final render.
                await Task.WhenAll(ViewModel.PullCategoriesAsync(), ViewModel.PullSubCategoriesAsync());
            });
            await InvokeAsync(StateHasChanged);
            WeakReferenceMessenger.Default.Send(new InboxInitializedMessage { CurrentRoute = NavigationManager.Uri });
        });
    }

    private async Task CheckTappedPushNotifications()
    {
        ViewModel.InitializeTappedNotificationId();
        // The layout flag is cleared before navigating, so the push-details request is handled
        // only once.
        MainLayoutViewModel.NavigateToPushDetails = false;

        await NavigateToNotificationDetailsFromPushAsync();
    }

    private void OpenDeleteConfirmation(IEnumerable<DataSyncNotificationDto> notificationsToDelete)
    {
        DeleteViewModel.OpenDeleteConfirmation(notificationsToDelete);
        StateHasChanged();
    }

    private void CloseDeleteConfirmation()
    {
        DeleteViewModel.CloseDeleteConfirmation();
        StateHasChanged();
    }

    private async Task DeleteConfirmedAsync()
    {
        try
        {
            var selectedNotifications = await ViewModel.GetNotificationForBulkDelete();
            await InternetState.InvalidateOnlineStateAsync();

            await Task.Run(async () =>
            {
                // A bulk delete by id is used only when online and more than one item is selected.
                // A single item, or any count while offline, goes through DeleteViewModel, then
                // pushes local changes and refreshes the list.
                if (InternetState.IsOnline && selectedNotifications.Count() > 1)
                {
                    await ViewModel.BulkDeleteAsync(IsAllSelected, selectedNotifications.Select(s => s.Id).ToList());
                }
                else
                {
                    DeleteViewModel.SetNotificationsToDelete(selectedNotifications);
                    await DeleteViewModel.DeleteConfirmedAsync();
                    NotificationsSelectionService.UnSelectAll();

                    await ViewModel.PushNotificationsAsync();
                    await ViewModel.RefreshNotificationsListViewAsync();
                }
            });
            // The loader was shown by the confirm action before this call, and it is hidden here.
            await HidePendingBulkOperationsLoaderAsync();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error deleting notifications on notification list", nameof(DeleteConfirmedAsync));
        }
    }

    private async Task OnSelectedFilterClickedAsync(List<NotificationsFilterType> filters)
    {
        ViewModel.ImportantUnreadFlaggedFilters = filters;
        await Task.Run(RefreshPageAfterFilteringAsync);
    }

    private async Task OnCategoryFilterAppliedAsync(List<string> selectedCategoriesId)
    {
        ViewModel.SelectedCategoriesId = selectedCategoriesId;
        await RefreshPageAfterFilteringAsync();
    }

    private async Task OnDateFilterAppliedAsync(DateFilter selectedDate)
    {
        ViewModel.SelectedDateFilter = selectedDate;
        await RefreshPageAfterFilteringAsync();
    }

    private async Task ClearFiltersAsync()
    {
        await RefreshPageAfterFilteringAsync();
    }

    private async Task RefreshPageAfterFilteringAsync()
    {
        // Any filter change drops the selection, so it never carries over between filter results.
        NotificationsSelectionService.UnSelectAll();
        await RefreshPageAsync();
    }

    private async Task RefreshPageAsync()
    {
        await ViewModel.RefreshNotificationsListViewAsync();
        await InvokeAsync(StateHasChanged);
    }

    private async Task ReviewUnSeenImportantNotificationsAsync()
    {
        // The dialog closes before the unread-and-important filter is applied.
        await ViewModel.CloseImportantNotificationsDialogueAsync();

        ViewModel.ApplyUnreadAndImportantNotificationsFilter();
    }

    public async Task OnSelectAllClickAsync()
    {
        await _semaphoreLocker.LockWithoutWaitingAsync(async () =>
        {
            // This acts as a toggle. When not everything is selected it selects all, otherwise it
            // clears. Select-all is skipped while another bulk operation is pending.
            if (!IsAllSelected)
            {
                if (!_pendingNotificationOperationsPresent)
                {
                    await ShowPendingBulkOperationsLoaderAsync();
                    // The continuation may not resume on the renderer's context.
                    // HidePendingBulkOperationsLoaderAsync renders through InvokeAsync for that
                    // reason.
                    await Task.Run(SelectAllAsync).ConfigureAwait(false);
                    await HidePendingBulkOperationsLoaderAsync();
                }
            }
            else
            {
                ClearSelection();
            }
        });
    }

    private async Task SelectAllAsync()
    {
        // The selection covers everything GetAllNotificationsAsync returns, not only the pages
        // currently loaded into NotificationsList.
        var allLoadedNotifications = await ViewModel.GetAllNotificationsAsync();
        NotificationsSelectionService.SelectAll(allLoadedNotifications.ToList());
        ViewModel.SetSelectAll();
    }

    public void ClearSelection()
    {
        NotificationsSelectionService.UnSelectAll();
        ViewModel.ClearSelectionCount();
        StateHasChanged();
    }

    /// <summary>
    /// This returns true when no selected item is unread, including when nothing is selected. It
    /// feeds the app bar's IsSelected state.
    /// </summary>
    public bool IsAllSelectedNotificationsRead()
    {
        return !NotificationsSelectionService.IsSelectedUnreadNotifications();
    }

    /// <summary>
    /// Navigates to notification details from push asynchronous.
    /// </summary>
    /// <param name="notificationId">The notification identifier.</param>
    public async Task NavigateToNotificationDetailsFromPushAsync(string notificationId)
    {
        var notification = await ViewModel.GetNotificationByIdAsync(notificationId);

        // The lookup only searches the offline database. An id missing there is logged and nothing
        // opens.
        if (notification == null)
        {
            Logger.LogWarning("Notification not found in offline database. Cannot navigate to details", nameof(NavigateToNotificationDetailsFromPushAsync));
            return;
        }

        if(notification.NotificationCategoryId != null)
        {
            var category = await ViewModel.GetCategoryDataAsync(notification.NotificationCategoryId);
            // The category name must equal "Survey" exactly. An unread survey also calls
            // NavigateToSurvey, and the code below still navigates to details.
            if(category is not null && category.Name == "Survey")
            {
                if (!notification.IsRead)
                {
                    ViewModel.NavigateToSurvey(notification);
                }
            }
        }

        if (notification != null)
            await NavigateToNotificationDetailsAsync(notification);
    }

    public async Task NavigateToNotificationDetailsAsync(DataSyncNotificationDto? notification)
    {
        await InvokeAsync(StateHasChanged);

        // Passing false keeps navigation client-side, with no full page reload.
        NavigationManager.NavigateTo($"/notification-list/{notification.Id}", false);
    }

    #endregion Public methods/events

    #region private methods
    private string SetPendingOperationsLoaderCssClasses()
    {
        return $"loader-pending-operation {(ViewModel.UserApplicationConfiguration.IsDark ? "loader-background-dark" : "loader-background-light")}";
    }

    private async Task ShowPendingBulkOperationsLoaderAsync()
    {
        _pendingNotificationOperationsPresent = true;
        await InvokeAsync(StateHasChanged);
        // The lockScroll and unlockScroll functions must be defined in the page's JavaScript. The
        // loader renders before scrolling is locked, and scrolling is unlocked before the loader
        // is removed.
        await JsRuntime.InvokeVoidAsync("lockScroll", ".inbox-view", "block-scroll");
    }

    private async Task HidePendingBulkOperationsLoaderAsync()
    {
        _pendingNotificationOperationsPresent = false;
        await JsRuntime.InvokeVoidAsync("unlockScroll", ".inbox-view", "block-scroll");
        await InvokeAsync(StateHasChanged);
    }
    #endregion private methods

    #region Rendering
    /// <summary>
    /// Sequence numbers are hard-coded, and the diff relies on them. Each one must stay unique
    /// within its builder or fragment and keep the same position across renders. Gaps are allowed,
    /// so new frames should take unused numbers rather than renumbering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "events-list");
        builder.OpenElement(3, "section");

        // In bulk selection mode the inbox navigation bar is replaced by the selection app bar.
        if (!NotificationsSelectionService.IsBulkSelectionMode())
        {
            builder.OpenComponent<InboxNavigationBar>(5);
            builder.AddComponentParameter(6, "PageName", "Inbox");
            builder.AddAttribute(7, "ChildContent", new RenderFragment(navBarBuilder =>
            {
                // The unread counter badge is omitted when the count is zero.
                if (ViewModel.CountOfUnreadNotifications > 0)
                {
                    navBarBuilder.OpenComponent<MudAvatar>(8);
                    navBarBuilder.AddComponentParameter(9, "Size", _counterSize);
                    navBarBuilder.AddComponentParameter(10, "Color", Color.Error);
                    navBarBuilder.AddComponentParameter(11, "Class", $"counter ml-2 {(ViewModel.UserApplicationConfiguration.IsDark ? "counter-dark-theme" : "counter-light-theme")}");
                    navBarBuilder.AddComponentParameter(12, "id", "counter");
                    navBarBuilder.AddAttribute(13, "ChildContent", new RenderFragment(counterBuilder =>
                    {
                        counterBuilder.AddContent(14, ViewModel.CountOfUnreadNotifications);
                    }));
                    navBarBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<NotificationSelectionAppBar>(15);
            builder.AddComponentParameter(16, "IsSelected", IsAllSelectedNotificationsRead());
            builder.AddComponentParameter(17, "BackIconAction", new Action(ClearSelection));
            builder.AddComponentParameter(18, "DeleteIconAction", new Action(() =>
            {
                // Only the selected count goes to the dialog here. The actual items are fetched in
                // DeleteConfirmedAsync after confirmation.
                DeleteViewModel.OpenDeleteConfirmation((int)SelectedNotificationCounter);
            }));
            // The async lambda becomes async void, so the app bar does not wait for the operation.
            builder.AddComponentParameter(19, "ReadUnreadIconAction", new Action(async () =>
            {
                await OnBulkReadUnreadClickedAsync();
            }));
            builder.AddAttribute(20, "ChildContent", new RenderFragment(appBarBuilder =>
            {
                appBarBuilder.OpenComponent<MudText>(21);
                appBarBuilder.AddComponentParameter(22, "Class", "ml-2 mr-3 text-white block-span");
                appBarBuilder.AddComponentParameter(23, "Typo", Typo.h5);
                appBarBuilder.AddComponentParameter(24, "id", "selected-notifications-text");
                appBarBuilder.AddAttribute(25, "ChildContent", new RenderFragment(counterBuilder =>
                {
                    counterBuilder.AddContent(26, SelectedNotificationCounter);
                }));
                appBarBuilder.CloseComponent();

                appBarBuilder.OpenComponent<MudCheckBox<bool>>(28);
                // Select-all is driven by the click callback. ValueChanged writes only to the
                // no-op setter, so the box shows IsAllSelected on the next render.
                appBarBuilder.AddComponentParameter(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    await OnSelectAllClickAsync();
                }));
                appBarBuilder.AddComponentParameter(30, "Color", Color.Inherit);
                appBarBuilder.AddComponentParameter(31, "Class", "text-white");
                appBarBuilder.AddComponentParameter(32, "id", "select-all");
                appBarBuilder.AddComponentParameter(33, "Value", IsAllSelected);
                appBarBuilder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsAllSelected = value));
                appBarBuilder.AddAttribute(35, "ChildContent", new RenderFragment(checkBoxBuilder =>
                {
                    checkBoxBuilder.OpenComponent<MudText>(36);
                    checkBoxBuilder.AddComponentParameter(37, "Typo", Typo.h5);
                    checkBoxBuilder.AddComponentParameter(38, "id", "select-all-text");
                    checkBoxBuilder.AddAttribute(39, "ChildContent", new RenderFragment(textBuilder =>
                    {
                        textBuilder.AddContent(40, "Select All");
                    }));
                    checkBoxBuilder.CloseComponent();
                }));
                appBarBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(41, "section");
        builder.AddAttribute(42, "class", "info-container");
        builder.AddAttribute(43, "style", $"margin-top: {MainLayoutViewModel.NavBarHeight}px !important;");
        builder.OpenComponent<FiltersBar>(45);
        builder.AddComponentParameter(46, "OnSelectedFilterClicked", EventCallback.Factory.Create<List<NotificationsFilterType>>(this, OnSelectedFilterClickedAsync));
        builder.AddComponentParameter(47, "OnClearFiltersClicked", EventCallback.Factory.Create(this, ClearFiltersAsync));
        builder.AddComponentParameter(48, "OnCategoryFilterApplied", EventCallback.Factory.Create<List<string>>(this, OnCategoryFilterAppliedAsync));
        builder.AddComponentParameter(49, "OnDateFilterApplied", EventCallback.Factory.Create<DateFilter>(this, OnDateFilterAppliedAsync));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(51, "section");
        builder.AddAttribute(52, "id", "notifications-list");
        builder.AddAttribute(53, "style", $"margin-top: {_marginTopMultiplier * MainLayoutViewModel.NavBarHeight}px !important;");
        builder.OpenComponent<InfiniteScroll>(55);
        builder.AddComponentParameter(56, "ObserverTargetId", "observerTarget");
        // This fires when the observerTarget section scrolls into view and loads the next page.
        builder.AddComponentParameter(57, "ObservableTargetReached", EventCallback.Factory.Create<bool>(this, FetchNotificationsAsync));
        builder.AddAttribute(58, "ChildContent", new RenderFragment(listBuilder =>
        {
            if (_showList)
            {
                foreach (var notification in ViewModel.NotificationsList)
                {
                    listBuilder.OpenComponent<NotificationListCard>(59);
                    listBuilder.AddComponentParameter(60, "Notification", notification);
                    listBuilder.AddComponentParameter(61, "ActiveDarkMode", MainLayoutViewModel.UserApplicationConfiguration.IsDark);
                    listBuilder.AddComponentParameter(62, "NotificationFlaggedUnFlagged", EventCallback.Factory.Create<DataSyncNotificationDto>(this, OnNotificationFlaggedUnFlaggedAsync));
                    listBuilder.AddComponentParameter(63, "ReadUnreadNotification", EventCallback.Factory.Create<DataSyncNotificationDto>(this, ViewModel.OnReadUnreadNotificationAsync));
                    listBuilder.AddComponentParameter(64, "OnDeleteClicked", EventCallback.Factory.Create<IEnumerable<DataSyncNotificationDto>>(this, OpenDeleteConfirmation));
                    listBuilder.AddComponentParameter(65, "OnLongPress", EventCallback.Factory.Create(this, new Action(StateHasChanged)));
                    listBuilder.AddComponentParameter(66, "OnNotificationClicked", EventCallback.Factory.Create<DataSyncNotificationDto>(this, NavigateToNotificationDetailsAsync));
                    listBuilder.CloseComponent();
                }
            }

            listBuilder.OpenElement(67, "section");
            listBuilder.AddAttribute(68, "id", "observerTarget");
            listBuilder.AddAttribute(69, "class", "mt-2 mb-2");
            listBuilder.AddAttribute(70, "style", !ViewModel.NotificationsList.Any() ? "height: 70vh" : "");
            // The loader inside the observer target shows only while more pages remain.
            if (!ViewModel.IsLastPage)
            {
                listBuilder.OpenComponent<CustomizedMudLoader>(72);
                listBuilder.CloseComponent();
            }
            listBuilder.CloseElement();

            // The pending-operation overlay covers the list during bulk operations and offline
            // resets.
            if (_pendingNotificationOperationsPresent)
            {
                listBuilder.OpenElement(73, "section");
                listBuilder.AddAttribute(74, "class", $"{SetPendingOperationsLoaderCssClasses()} mb-2");
                listBuilder.OpenComponent<CustomizedMudLoader>(76);
                listBuilder.CloseComponent();
                listBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        if (ViewModel.IsImportantNotificationsDialogueShown)
        {
            builder.OpenComponent<InformationalCard>(77);
            builder.AddComponentParameter(78, "IsDarkMode", ViewModel.UserApplicationConfiguration.IsDark);
            builder.AddComponentParameter(79, "Title", ViewModel.ImportantNotificationsDialogueTitle);
            builder.AddComponentParameter(80, "Description", ViewModel.ImportantNotificationsDialogueBody);
            builder.AddComponentParameter(81, "IsCancelButtonVisible", false);
            builder.AddComponentParameter(82, "ButtonText", ViewModel.ActionButtonText);
            builder.AddComponentParameter(83, "CloseDialogueButtonClickEvent", new Action(async () =>
            {
                await ViewModel.CloseImportantNotificationsDialogueAsync();
            }));
            builder.AddComponentParameter(84, "ActionButtonClickEvent", EventCallback.Factory.Create(this, ReviewUnSeenImportantNotificationsAsync));
            builder.CloseComponent();
        }

        if (DeleteViewModel.IsDeleteConfirmationDialogueShown)
        {
            builder.OpenComponent<InformationalCard>(85);
            builder.AddComponentParameter(86, "IsDarkMode", ViewModel.UserApplicationConfiguration.IsDark);
            builder.AddComponentParameter(87, "Title", DeleteViewModel.DeleteConfirmTitle);
            builder.AddComponentParameter(88, "Description", DeleteViewModel.DeleteConfirmDescription);
            builder.AddComponentParameter(89, "IsCancelButtonVisible", true);
            builder.AddComponentParameter(90, "ButtonText", DeleteViewModel.DeleteButtonText);
            builder.AddComponentParameter(91, "CancelButtonAction", new Action(CloseDeleteConfirmation));
            builder.AddComponentParameter(92, "CloseDialogueButtonClickEvent", new Action(CloseDeleteConfirmation));
            builder.AddComponentParameter(93, "ActionButtonClickEvent", EventCallback.Factory.Create(this, async () =>
            {
                // The confirmation is hidden before the loader shows. DeleteConfirmedAsync hides
                // the loader when it finishes.
                DeleteViewModel.HideConfirmation();
                await ShowPendingBulkOperationsLoaderAsync();
                await DeleteConfirmedAsync();
            }));
            builder.CloseComponent();
        }
    }
    #endregion Rendering
}
