// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the JavaScript runtime
// of the web view. No page script runs here: the browser's own history.back is carried out on
// the navigation manager, and every call is kept so a host or a test can read what the app asked
// the page to do.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// A call made from .NET into the page's script.
/// </summary>
public record JSCall(string Identifier, object[] Args);

public class BlazorWebViewJSRuntime : IJSRuntime
{
    private readonly ConcurrentQueue<JSCall> _calls = new();
    private readonly NavigationManager _navigationManager;
    private readonly ILogger _logger;

    public BlazorWebViewJSRuntime(NavigationManager navigationManager, ILogger<BlazorWebViewJSRuntime> logger, BlazorWebViewDeveloperTools developerTools = null)
    {
        _navigationManager = navigationManager;
        _logger = developerTools?.Enabled == true ? logger : null;
    }

    /// <summary>
    /// Every call so far, oldest first.
    /// </summary>
    public IReadOnlyCollection<JSCall> Calls => _calls;

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
    {
        return InvokeAsync<TValue>(identifier, CancellationToken.None, args);
    }

    /// <summary>
    /// Keeps the call; history.back goes back on the navigation manager. A function of the page's
    /// own script has no script to run here, so it answers the type's default (undefined).
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
    {
        cancellationToken.ThrowIfCancellationRequested();
        _calls.Enqueue(new JSCall(identifier, args ?? Array.Empty<object>()));
        // With the developer tools on, the calls show in the log as they would in the console.
        _logger?.LogDebug("JS call {Identifier}({Args})", identifier, string.Join(", ", args ?? Array.Empty<object>()));

        if (identifier == "history.back" && _navigationManager is BlazorWebViewNavigationManager navigationManager)
        {
            navigationManager.GoBack();
        }

        return ValueTask.FromResult<TValue>(default);
    }
}

/// <summary>
/// Turns on interception of the page's link clicks (the page's script does it).
/// </summary>
internal sealed class BlazorWebViewNavigationInterception : INavigationInterception
{
    private readonly IJSRuntime _jsRuntime;

    public BlazorWebViewNavigationInterception(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;

    public Task EnableNavigationInterceptionAsync()
    {
        return _jsRuntime.InvokeVoidAsync("Blazor._internal.navigationManager.enableNavigationInterception").AsTask();
    }
}

/// <summary>
/// Scrolls the page to the element that the address's #hash names (the page's script does it).
/// </summary>
internal sealed class BlazorWebViewScrollToLocationHash : IScrollToLocationHash
{
    private readonly IJSRuntime _jsRuntime;

    public BlazorWebViewScrollToLocationHash(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;

    public Task RefreshScrollPositionForHash(string locationAbsolute)
    {
        var hashIndex = locationAbsolute.IndexOf('#');
        return hashIndex < 0
            ? Task.CompletedTask
            : _jsRuntime.InvokeVoidAsync("Blazor._internal.navigationManager.scrollToElement", locationAbsolute[(hashIndex + 1)..]).AsTask();
    }
}
