// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the renderer behind the
// BlazorWebView, the served static HTML renderer with what a web view adds to it.
using System.Runtime.ExceptionServices;
using Microsoft.AspNetCore.Components.HtmlRendering.Infrastructure;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.Extensions.Logging;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Renders like HtmlRenderer, but as in a web view it is interactive and each batch counts as
/// shown, so components get OnAfterRender; every pending task (of components and of navigations) is kept until it ends,
/// and exceptions are kept for the BlazorWebView to throw.
/// </summary>
internal sealed class WebViewRenderer : StaticHtmlRenderer
{
    private readonly object _lock = new();
    private readonly List<Task> _pendingTasks = new();
    private readonly List<Exception> _exceptions = new();
    private readonly ILogger _logger;

    public WebViewRenderer(IServiceProvider serviceProvider, ILoggerFactory loggerFactory, Microsoft.Maui.Dispatching.IDispatcher dispatcher)
        : base(serviceProvider, loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<BlazorWebView>();
        Dispatcher = new ViewDispatcher(dispatcher);
    }

    /// <summary>
    /// The view's UI thread, as in a web view: components render there, so the app's code may
    /// render (StateHasChanged) from work it runs on the main thread.
    /// </summary>
    public override Dispatcher Dispatcher { get; }

    protected override RendererInfo RendererInfo { get; } = new("WebView", isInteractive: true);

    protected override Task UpdateDisplayAsync(in RenderBatch renderBatch) => Task.CompletedTask;

    protected override void AddPendingTask(ComponentState componentState, Task task)
    {
        base.AddPendingTask(componentState, task);
        Track(task);
    }

    protected override void HandleException(Exception exception)
    {
        exception = exception is AggregateException { InnerExceptions.Count: 1 } aggregate ? aggregate.InnerException : exception;
        _logger.LogError(exception, "Unhandled exception rendering component.");
        lock (_lock)
        {
            _exceptions.Add(exception);
        }
    }

    /// <summary>
    /// Keeps <paramref name="task"/> pending until it ends; its exception is handled as a component's.
    /// </summary>
    public void Track(Task task)
    {
        lock (_lock)
        {
            _pendingTasks.Add(task.ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    HandleException(t.Exception.InnerException);
                }
            }, TaskScheduler.Default));
        }
    }

    /// <summary>
    /// Waits until no tracked task is pending, then throws the first exception raised since the
    /// last call.
    /// </summary>
    public async Task WaitForQuiescenceAsync()
    {
        while (true)
        {
            Task[] pending;
            lock (_lock)
            {
                _pendingTasks.RemoveAll(t => t.IsCompleted);
                pending = _pendingTasks.ToArray();
            }

            if (pending.Length == 0)
            {
                break;
            }

            await Task.WhenAll(pending);
        }

        Exception first;
        lock (_lock)
        {
            first = _exceptions.FirstOrDefault();
            _exceptions.Clear();
        }

        if (first != null)
        {
            ExceptionDispatchInfo.Capture(first).Throw();
        }
    }
}

/// <summary>
/// Blazor's dispatcher over the view's MAUI dispatcher: work runs at once on the UI thread, and is
/// queued there from any other thread.
/// </summary>
internal sealed class ViewDispatcher(Microsoft.Maui.Dispatching.IDispatcher dispatcher) : Dispatcher
{
    public override bool CheckAccess() => !dispatcher.IsDispatchRequired;

    public override Task InvokeAsync(Action workItem) => InvokeAsync(() =>
    {
        workItem();
        return true;
    });

    public override Task InvokeAsync(Func<Task> workItem) => InvokeAsync(async () =>
    {
        await workItem();
        return true;
    });

    public override Task<TResult> InvokeAsync<TResult>(Func<TResult> workItem) => InvokeAsync(() => Task.FromResult(workItem()));

    public override Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> workItem)
    {
        if (!CheckAccess())
        {
            return Microsoft.Maui.Dispatching.DispatcherExtensions.DispatchAsync(dispatcher, workItem);
        }

        try
        {
            return workItem();
        }
        catch (Exception exception)
        {
            return Task.FromException<TResult>(exception);
        }
    }
}
