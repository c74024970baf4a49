/*
 * The card never stores anything itself. It times each press from pointer down to click to tell a
 * tap from a long press. Selection lives in the injected selection service, which the card reads
 * for its CSS and for bulk mode and writes on long press. Read and flag changes are made on the
 * bound notification and then handed to the parent through callbacks.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.Notifications;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using PointerEventArgs = Microsoft.AspNetCore.Components.Web.PointerEventArgs;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

/// <summary>
/// One notification of the inbox list: subject (bold while unread), received date, first
/// paragraph, and its read/unread, flag and delete buttons. A tap opens it; a long press selects
/// it and starts bulk selection, in which a tap selects or unselects it.
/// </summary>
public partial class NotificationListCard : ComponentBase
{
    /// <summary>
    /// A click at least this many milliseconds after pointer down is a long press: a click 650 ms
    /// after pointer down gives 650 &gt;= 500 and selects the card, while one after 499 ms opens
    /// it.
    /// </summary>
    private const int LongPressMilliseconds = 500;

    private const string ImportantIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M11 15h2v2h-2zm0-8h2v6h-2zm.99-5C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
    private const string ClockIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M11.99 2C6.47 2 2 6.48 2 12s4.47 10 9.99 10C17.52 22 22 17.52 22 12S17.52 2 11.99 2zM12 20c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/><path d=\"M12.5 7H11v6l5.25 3.15.75-1.23-4.5-2.67z\"/>";
    private const string FlaggedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14.4 6L14 4H5v17h2v-7h5.6l.4 2h7V6z\"/>";
    private const string NotFlaggedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M14 6l-1-2H5v17h2v-7h5l1 2h7V6h-6zm4 8h-4l-1-2H7V6h5l1 2h5v6z\"/>";
    private const string MarkUnreadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6zm-2 0l-8 5-8-5h16zm0 12H4V8l8 5 8-5v10z\"/>";
    private const string MarkReadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M21.99 8c0-.72-.37-1.35-.94-1.7L12 1 2.95 6.3C2.38 6.65 2 7.28 2 8v10c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2l-.01-10zm-2 0v.01L12 13 4 8l8-4.68L19.99 8zM4 18v-7.66l8 5.02 7.99-4.99L20 18H4z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";

    [Inject]
    private INotificationsSelectionService NotificationsSelectionService { get; set; } = null!;

    [Parameter]
    public DataSyncNotificationDto Notification { get; set; } = null!;

    [Parameter]
    public bool ActiveDarkMode { get; set; }

    [Parameter]
    public EventCallback<DataSyncNotificationDto> NotificationFlaggedUnFlagged { get; set; }

    [Parameter]
    public EventCallback<DataSyncNotificationDto> ReadUnreadNotification { get; set; }

    [Parameter]
    public EventCallback<IEnumerable<DataSyncNotificationDto>> OnDeleteClicked { get; set; }

    [Parameter]
    public EventCallback OnLongPress { get; set; }

    [Parameter]
    public EventCallback<DataSyncNotificationDto> OnNotificationClicked { get; set; }

    /// <summary>
    /// Set on each pointer down. Before any pointer down it holds DateTime's default, so a click
    /// then measures a very large span and counts as a long press.
    /// </summary>
    private DateTime _pointerDownTime;

    /// <summary>
    /// Recomputed on each render. For example, light mode, read and not selected gives
    /// "notification-card notification-card-light", while dark mode, unread and selected gives
    /// "notification-card notification-card-dark unread selected".
    /// </summary>
    private string CardCssClasses =>
        $"notification-card {(ActiveDarkMode ? "notification-card-dark" : "notification-card-light")}" +
        $"{(Notification.IsRead ? "" : " unread")}" +
        $"{(NotificationsSelectionService.GetSelectionStatusById(Notification.Id) ? " selected" : "")}";

    /// <summary>
    /// Starts the timing that the following click is measured against.
    /// </summary>
    private void OnPointerDown(PointerEventArgs args)
    {
        _pointerDownTime = DateTime.Now;
    }

    private async Task OnCardClickedAsync(MouseEventArgs args)
    {
        // The span runs from the last pointer down to this click, on the local clock.
        bool isLongPress = (DateTime.Now - _pointerDownTime).TotalMilliseconds >= LongPressMilliseconds;

        // In bulk mode even a short tap toggles selection instead of opening the notification.
        if (isLongPress || NotificationsSelectionService.IsBulkSelectionMode())
        {
            NotificationsSelectionService.SetSelectionStatus(Notification);
            // OnLongPress carries no data; the selection itself stays in the service.
            await OnLongPress.InvokeAsync();
            // Returning here keeps the same click from also opening the notification.
            return;
        }

        await OnNotificationClicked.InvokeAsync(Notification);
    }

    /// <summary>
    /// The list's handlers save the state the notification carries, so it is toggled first (as
    /// the details page does).
    /// </summary>
    private Task OnReadUnreadClickedAsync()
    {
        // Because the flip is made on the shared object, the card's own unread styling follows on
        // its next render.
        Notification.IsRead = !Notification.IsRead;
        return ReadUnreadNotification.InvokeAsync(Notification);
    }

    private Task OnFlagClickedAsync()
    {
        // Toggled before the callback so the handler receives the new flag state.
        Notification.IsFlagged = !Notification.IsFlagged;
        return NotificationFlaggedUnFlagged.InvokeAsync(Notification);
    }

    /// <summary>
    /// The callback takes a collection, so a single card sends a one-element array.
    /// </summary>
    private Task OnDeleteClickedAsync() => OnDeleteClicked.InvokeAsync(new[] { Notification });
}
