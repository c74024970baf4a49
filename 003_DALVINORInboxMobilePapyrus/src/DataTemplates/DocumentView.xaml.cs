namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

public partial class DocumentView : global::Microsoft.Maui.Controls.ContentView
{
  /// <summary>
  /// A document row of the list, bound to a DocumentViewModel.
  /// </summary>
  public DocumentView()
  {
    InitializeComponent();
  }
}
