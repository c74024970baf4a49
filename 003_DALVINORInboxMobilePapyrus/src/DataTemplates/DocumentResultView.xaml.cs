namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

public partial class DocumentResultView : global::Microsoft.Maui.Controls.ContentView
{
  /// <summary>
  /// A search hit, bound to a DocumentResultViewModel; the indicator rebinds to BaseViewModel.
  /// </summary>
  public DocumentResultView()
  {
    InitializeComponent();
  }
}
