/*
 * Handles taps on a menu item: when the bound MenuItemViewModel is enabled, it fades the tapped
 * element to half opacity and back, then runs btnDummy's command.
 */
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;

public partial class MenuItemView : HorizontalStackLayout
{
	private MenuItemViewModel ViewModel => base.BindingContext as MenuItemViewModel;

	public MenuItemView()
	{
		InitializeComponent();
	}

	private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		// A missing or non-MenuItemViewModel binding context counts as disabled, so the tap does
		// nothing.
		if (!(ViewModel?.IsEnabled ?? false))
		{
			return;
		}
		VisualElement visualElement = sender as VisualElement;
		await visualElement?.FadeTo(0.5);
		await visualElement?.FadeTo(1.0);
		if (btnDummy.Command != null)
		{
			btnDummy.Command.Execute(btnDummy.CommandParameter);
		}
	}
}
