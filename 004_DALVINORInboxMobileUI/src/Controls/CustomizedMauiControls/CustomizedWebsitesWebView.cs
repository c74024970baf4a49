namespace DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

/// <summary>
/// Represents a customized WebView control for displaying websites within the application.
/// </summary>
public class CustomizedWebsitesWebView : WebView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomizedWebsitesWebView"/> class.
    /// </summary>
    public CustomizedWebsitesWebView()
    {
    }
}
