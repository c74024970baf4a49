// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the registrations the
// BlazorWebView's components need.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.JSInterop;

namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>
    /// One navigation manager and JS runtime per BlazorWebView (each view starts its own scope),
    /// with the Router's link interception and hash scrolling over them.
    /// </summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        services.AddLogging();
        services.TryAddScoped<NavigationManager, BlazorWebViewNavigationManager>();
        services.TryAddScoped<IJSRuntime, BlazorWebViewJSRuntime>();
        services.TryAddScoped<INavigationInterception, BlazorWebViewNavigationInterception>();
        services.TryAddScoped<IScrollToLocationHash, BlazorWebViewScrollToLocationHash>();
        return services;
    }

    /// <summary>
    /// Turns on the web view's developer tools: the JS calls show in the log.
    /// </summary>
    public static IServiceCollection AddBlazorWebViewDeveloperTools(this IServiceCollection services)
    {
        return services.AddSingleton(new BlazorWebViewDeveloperTools { Enabled = true });
    }
}
