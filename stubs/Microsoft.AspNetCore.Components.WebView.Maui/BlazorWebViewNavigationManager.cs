// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the web view's
// navigation manager, with the history that the page's back button walks.
using System.Runtime.ExceptionServices;
using Microsoft.AspNetCore.Components.Routing;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// Keeps the address and history of the BlazorWebView. A navigation runs the location-changing
/// handlers on the renderer's dispatcher, and unless one prevents it, sets the address and raises
/// LocationChanged (the Router then renders the new route). Before the view starts, a navigation
/// only sets the address the first render shows.
/// </summary>
public class BlazorWebViewNavigationManager : NavigationManager
{
    /// <summary>
    /// The origin the app's pages are served from inside the web view.
    /// </summary>
    public const string AppOrigin = "https://0.0.0.1/";

    private readonly List<string> _history = new();
    private WebViewRenderer _renderer;

    public BlazorWebViewNavigationManager()
    {
        Initialize(AppOrigin, AppOrigin);
        _history.Add(AppOrigin);
    }

    /// <summary>
    /// The addresses visited, oldest first; the last is the current one.
    /// </summary>
    public IReadOnlyList<string> History => _history;

    internal void Attach(WebViewRenderer renderer) => _renderer = renderer;

    protected override void NavigateToCore(string uri, NavigationOptions options)
    {
        var absoluteUri = ToAbsoluteUri(uri).AbsoluteUri;
        Navigate(uri, absoluteUri, options.HistoryEntryState, () =>
        {
            if (options.ReplaceHistoryEntry)
            {
                _history[^1] = absoluteUri;
            }
            else
            {
                _history.Add(absoluteUri);
            }
        });
    }

    /// <summary>
    /// The browser's history.back: returns to the previous address. Nothing happens on the first
    /// entry.
    /// </summary>
    public void GoBack()
    {
        if (_history.Count > 1)
        {
            Navigate(_history[^2], _history[^2], null, () => _history.RemoveAt(_history.Count - 1));
        }
    }

    /// <summary>
    /// True while a location-changing handler is registered: the page then holds navigations
    /// until the handlers have run.
    /// </summary>
    public bool IsNavigationLocked { get; private set; }

    protected override void SetNavigationLockState(bool value) => IsNavigationLocked = value;

    protected override void HandleLocationChangingHandlerException(Exception ex, LocationChangingContext context)
    {
        ExceptionDispatchInfo.Capture(ex).Throw();
    }

    /// <summary>
    /// The location-changing handlers get the target as the navigation was given it (a page's
    /// NavigateTo keeps its relative form, history.back is absolute); the address kept is absolute.
    /// </summary>
    private void Navigate(string target, string absoluteUri, string state, Action updateHistory)
    {
        if (_renderer == null)
        {
            updateHistory();
            Uri = absoluteUri;
            HistoryEntryState = state;
            return;
        }

        _renderer.Track(_renderer.Dispatcher.InvokeAsync(async () =>
        {
            if (await NotifyLocationChangingAsync(target, state, isNavigationIntercepted: false))
            {
                updateHistory();
                Uri = absoluteUri;
                HistoryEntryState = state;
                NotifyLocationChanged(isInterceptedLink: false);
            }
        }));
    }
}
