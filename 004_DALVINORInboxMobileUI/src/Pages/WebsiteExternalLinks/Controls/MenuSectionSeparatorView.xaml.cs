/*
 * Code-behind for a separator view that only loads its XAML layout.
 */
namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;

public partial class MenuSectionSeparatorView
{
    public MenuSectionSeparatorView()
    {
        InitializeComponent();
    }
}
