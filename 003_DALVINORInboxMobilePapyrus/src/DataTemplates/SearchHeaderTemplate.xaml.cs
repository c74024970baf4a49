/*
 * A Grid subclass whose constructor builds its layout from paired XAML.
 */
using Microsoft.Maui.Controls;
namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;
public partial class SearchHeaderTemplate : global::Microsoft.Maui.Controls.Grid
{
	public SearchHeaderTemplate()
	{
		// Without this call the grid stays empty.
		InitializeComponent();
	}
}
