/*
 * A confirmation popup that closes with true from the positive button and false from the negative
 * one, handing that result to whoever opened it.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

using CommunityToolkit.Maui.Views;

public partial class ConfirmationPopup : Popup
{
	ConfirmationPopupViewModel ViewModel => BindingContext as ConfirmationPopupViewModel;
	public ConfirmationPopup(ConfirmationPopupViewModel viewModel)
	{
		// Set before InitializeComponent so the XAML bindings resolve against this view model as
		// soon as they are built.
		BindingContext = viewModel;
		InitializeComponent();
	}

	void OnPositiveButtonClicked(object sender, EventArgs e)
	{
		Close(true);
	}

	void OnNegativeButtonClicked(object sender, EventArgs e)
	{
		Close(false);
	}
}
