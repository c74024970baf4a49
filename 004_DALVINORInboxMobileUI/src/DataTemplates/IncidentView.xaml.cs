/*
 * Code-behind for a MAUI content view whose layout comes from XAML.
 */
namespace DALVINOR.Inbox.Mobile.UI.DataTemplates;

using Microsoft.Maui.Controls;

public partial class IncidentView : ContentView
{
    public IncidentView()
    {
        // Without this call the view shows none of its XAML content.
        InitializeComponent();
    }
}
