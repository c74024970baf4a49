/*
 * Code-behind for a MAUI content page whose layout is defined entirely in XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Application = Microsoft.Maui.Controls.Application;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Common;

public partial class SidebarNavigationPage : ContentPage
{
    public SidebarNavigationPage()
    {
        // Builds the XAML-declared controls; they are unavailable until this runs.
        InitializeComponent();
    }
}
