/*
 * Provides the app bar shown while notifications are being selected in Blazor. It holds raw SVG
 * path markup for four icons and takes the back, delete and read/unread handlers from its parent
 * as plain Action parameters. It re-renders whenever a StateHasChangedMessage is broadcast,
 * registering only if no registration exists yet and removing it in Dispose.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using System;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

public partial class NotificationSelectionAppBar : ComponentBase, IDisposable
{
    /// <summary>
    /// Icon bodies kept as raw SVG path markup constants, so no separate image files are needed for
    /// them.
    /// </summary>
    private const string BackIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";
    private const string MarkUnreadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M22 6c0-1.1-.9-2-2-2H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6zm-2 0l-8 5-8-5h16zm0 12H4V8l8 5 8-5v10z\"/>";
    private const string MarkReadIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M21.99 8c0-.72-.37-1.35-.94-1.7L12 1 2.95 6.3C2.38 6.65 2 7.28 2 8v10c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2l-.01-10zm-2 0v.01L12 13 4 8l8-4.68L19.99 8zM4 18v-7.66l8 5.02 7.99-4.99L20 18H4z\"/>";

    private bool _disposed;

    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    public bool IsSelected { get; set; }

    [Parameter]
    public string Class { get; set; } = null!;

    /// <summary>
    /// A plain Action rather than an EventCallback, so calling one does not by itself make Blazor
    /// re-render the component that supplied it.
    /// </summary>
    [Parameter]
    public Action BackIconAction { get; set; } = null!;

    [Parameter]
    public Action DeleteIconAction { get; set; } = null!;

    [Parameter]
    public Action ReadUnreadIconAction { get; set; } = null!;

    [Inject]
    private MainLayoutViewModel MainLayoutViewModel { get; set; } = null!;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type, so the check keeps a repeated initialisation from failing.
        if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
        {
            //Somehow the Browser is running all the renderings from the first component registered
            //Doing this helps to change the visibility of the bulk action menu
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (_, m) =>
            {
                // The sender may be on any thread, so the re-render is moved onto the renderer's
                // context through InvokeAsync.
                await InvokeAsync(StateHasChanged);
            });
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// _disposed keeps a second Dispose call from trying to unregister again, and unregistering
    /// happens only when disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
            }

            _disposed = true;
        }
    }
}
