namespace DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

/// <summary>
/// Represents a customized WebView control for displaying websites within the application.
/// </summary>
public class CustomizedWebsitesWebView : WebView
{
    private string _currentUrl;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomizedWebsitesWebView"/> class.
    /// </summary>
    public CustomizedWebsitesWebView()
    {
        Navigated += (_, e) => _currentUrl = e.Url;
    }

    /// <summary>
    /// Gets the address of the page shown now: the last one navigated to, else the source's.
    /// </summary>
    public string CurrentUrl => _currentUrl ?? (Source as UrlWebViewSource)?.Url ?? string.Empty;
}
