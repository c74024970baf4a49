/*
 * Code-behind for the dark theme's XAML resource dictionary, loaded by its constructor.
 */
namespace DALVINOR.Inbox.Mobile.UI.Resources.Themes;

using Microsoft.Maui.Controls;

public partial class DarkTheme : ResourceDictionary
{
  public DarkTheme()
  {
    InitializeComponent();
  }
}
