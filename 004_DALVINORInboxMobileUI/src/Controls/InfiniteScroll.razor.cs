using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

/// <summary>
/// Shows its child content and watches the element ObserverTargetId names (placed at the end of
/// that content): each time it scrolls into view, ObservableTargetReached is raised with true.
/// </summary>
public partial class InfiniteScroll : ComponentBase, IAsyncDisposable
{
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Parameter]
    public string ObserverTargetId { get; set; } = null!;

    [Parameter]
    public EventCallback<bool> ObservableTargetReached { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    private DotNetObjectReference<InfiniteScroll> _reference;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _reference = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("infiniteScroll.observe", ObserverTargetId, _reference);
        }
    }

    [JSInvokable]
    public Task OnObservableTargetReachedAsync()
    {
        return ObservableTargetReached.InvokeAsync(true);
    }

    public async ValueTask DisposeAsync()
    {
        if (_reference != null)
        {
            try
            {
                await JsRuntime.InvokeVoidAsync("infiniteScroll.unobserve", ObserverTargetId);
            }
            catch (JSDisconnectedException)
            {
                // The page is gone, and its observer with it.
            }

            _reference.Dispose();
        }
    }
}
