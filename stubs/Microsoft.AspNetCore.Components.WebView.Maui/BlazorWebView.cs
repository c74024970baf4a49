// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the BlazorWebView
// control. There is no web view here: it renders its root components with the served static
// renderer (the one under HtmlRenderer) over the app's own services, so a host or a test can ask
// it for the HTML of any route.
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.Web.HtmlRendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>
/// A view that hosts Blazor components. It starts (StartAsync) on the first RenderAsync, or when a
/// host starts it, in a service scope of the app's provider, as a web view does.
/// </summary>
public class BlazorWebView : View
{
    private readonly List<HtmlRootComponent> _roots = new();
    private Task _start;
    private WebViewRenderer _renderer;
    private BlazorWebViewNavigationManager _navigationManager;

    /// <summary>
    /// The page the components are hosted in, relative to the app's content (wwwroot/index.html).
    /// </summary>
    public string HostPage { get; set; }

    public ObservableCollection<RootComponent> RootComponents { get; } = new();

    /// <summary>
    /// Raised once when the view starts, with its platform web view, before its components first
    /// render.
    /// </summary>
    public event EventHandler<BlazorWebViewInitializedEventArgs> BlazorWebViewInitialized;

    /// <summary>
    /// The scope's services the components are given; null until started.
    /// </summary>
    public IServiceProvider Services { get; private set; }

    /// <summary>
    /// Starts the view once: a scope of <paramref name="services"/> (by default the handler's or
    /// the running app's), the renderer, then the first render of every root component at the
    /// navigation manager's address. The components' asynchronous work goes on after it completes.
    /// </summary>
    public Task StartAsync(IServiceProvider services = null)
    {
        return _start ??= StartCoreAsync(services
            ?? Handler?.MauiContext?.Services
            ?? IPlatformApplication.Current?.Services
            ?? throw new InvalidOperationException("The BlazorWebView has no services: start it with the app's service provider."));
    }

    /// <summary>
    /// Navigates to <paramref name="route"/> if one is given (as a component's NavigateTo would),
    /// waits until the components have finished their work, and returns the HTML they show.
    /// An exception raised by a component since the last call is thrown here.
    /// </summary>
    public async Task<string> RenderAsync(string route = null)
    {
        await StartAsync();
        if (route != null)
        {
            await _renderer.Dispatcher.InvokeAsync(() => _navigationManager.NavigateTo(route));
        }

        await _renderer.WaitForQuiescenceAsync();
        return await _renderer.Dispatcher.InvokeAsync(() => string.Concat(_roots.Select(root => root.ToHtmlString())));
    }

    private async Task StartCoreAsync(IServiceProvider services)
    {
        Services = services.CreateAsyncScope().ServiceProvider;
        _navigationManager = (BlazorWebViewNavigationManager)Services.GetRequiredService<NavigationManager>();
        _renderer = new WebViewRenderer(Services, Services.GetService<ILoggerFactory>() ?? NullLoggerFactory.Instance, Dispatcher);
        _navigationManager.Attach(_renderer);

        var webView = new global::Android.Webkit.WebView(global::Android.App.Application.Context);
        BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs { WebView = webView });
        webView.LoadUrl(_navigationManager.Uri);

        await _renderer.Dispatcher.InvokeAsync(() =>
        {
            foreach (var rootComponent in RootComponents)
            {
                _roots.Add(_renderer.BeginRenderingComponent(rootComponent.ComponentType, ParameterView.Empty));
            }
        });
    }
}

/// <summary>
/// A component rendered at the start into the host page's element that <see cref="Selector"/> names.
/// </summary>
public class RootComponent
{
    public string Selector { get; set; }

    public Type ComponentType { get; set; }
}
