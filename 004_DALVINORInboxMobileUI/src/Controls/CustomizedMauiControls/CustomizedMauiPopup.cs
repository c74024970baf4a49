using CommunityToolkit.Maui.Views;

namespace DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

/// <summary>
/// Popup customized to display over any other content in the app
/// </summary>
public class CustomizedMauiPopup : Popup
{
    /// <summary>
    /// Adds no behaviour of its own over Popup; construction is the base default.
    /// </summary>
    public CustomizedMauiPopup()
    {
    }
}
