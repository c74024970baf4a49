/*
 * Popup whose constructor only builds the controls declared in its XAML markup.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Views;

namespace DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep;

public partial class MyDomicileRepPopup : Popup
{
	public MyDomicileRepPopup()
	{
		InitializeComponent();
	}
}
