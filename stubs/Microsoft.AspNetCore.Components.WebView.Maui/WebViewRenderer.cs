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

    public WebViewRenderer(IServiceProvider serviceProvider, ILoggerFactory loggerFactory)
        : base(serviceProvider, loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<BlazorWebView>();
    }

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
