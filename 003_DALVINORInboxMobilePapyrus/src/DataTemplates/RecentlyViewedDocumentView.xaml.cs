/*
 * Code-behind for a MAUI content view whose layout is defined in XAML.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

public partial class RecentlyViewedDocumentView : global::Microsoft.Maui.Controls.ContentView
{
  public RecentlyViewedDocumentView()
  {
    // Loads the XAML-defined layout; without this call the view stays empty.
    InitializeComponent();
  }
}
