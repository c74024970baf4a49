/*
 * Code-behind for the light theme's XAML resource dictionary, loaded by its constructor.
 */
namespace DALVINOR.Inbox.Mobile.UI.Resources.Themes;

using Microsoft.Maui.Controls;

public partial class LightTheme : ResourceDictionary
{
  public LightTheme()
  {
    InitializeComponent();
  }
}
