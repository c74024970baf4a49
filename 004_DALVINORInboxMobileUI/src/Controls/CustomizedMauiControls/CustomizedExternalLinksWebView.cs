namespace DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

/// <summary>
/// Represents a customized WebView control for displaying external links within the application.
/// </summary>
public class CustomizedExternalLinksWebView : WebView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomizedExternalLinksWebView"/> class.
    /// </summary>
    public CustomizedExternalLinksWebView()
    {
    }
}
