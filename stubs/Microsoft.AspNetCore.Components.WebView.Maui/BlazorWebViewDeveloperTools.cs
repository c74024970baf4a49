// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): whether the web view's
// developer tools are on.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebViewDeveloperTools
{
    public bool Enabled { get; set; }
}
