// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the arguments of
// BlazorWebView.BlazorWebViewInitialized.
namespace Microsoft.AspNetCore.Components.WebView;

public class BlazorWebViewInitializedEventArgs : EventArgs
{
}
