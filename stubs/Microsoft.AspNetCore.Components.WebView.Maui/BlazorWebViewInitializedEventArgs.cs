// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the arguments of
// BlazorWebView.BlazorWebViewInitialized.
namespace Microsoft.AspNetCore.Components.WebView;

public class BlazorWebViewInitializedEventArgs : EventArgs
{
    /// <summary>
    /// The platform web view, before it loads the host page.
    /// </summary>
    public global::Android.Webkit.WebView WebView { get; init; }
}
