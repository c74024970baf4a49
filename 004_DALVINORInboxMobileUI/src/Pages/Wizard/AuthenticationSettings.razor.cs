/*
 * Renders the wizard step that leads to the authentication settings and Sabre password pages, and
 * hosts a confirmation card for turning biometry off. OnInitialized subscribes to the view model's
 * OnShowHideSnackBar event and Dispose removes that handler, so the two must stay paired. Each
 * settings row sends its clicks to a navigation handler that updates shared MainLayoutViewModel
 * state and sends an UpdateStatusBarMessage before calling NavigationManager. The confirmation
 * card is built only while ViewModel.IsConfirmationPopupVisible is true; its buttons clear that
 * flag, and confirming shows a "Biometry disabled" success snackbar while the other two buttons
 * set IsBiometricEnabled back to true.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Wizard
{
	public class AuthenticationSettings : ComponentBase, IDisposable
	{
		/// <summary>
		/// Added as a valueless attribute to every section element this component renders, so all
		/// of them carry the same marker.
		/// </summary>
		private const string ScopeAttribute = "b-pd18g6eutp";

		/// <summary>
		/// SVG path markup passed as the Icon parameter of each chevron button built by
		/// RenderChevronButton.
		/// </summary>
		private const string ChevronRightIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

		/// <summary>
		/// SVG path markup passed to the snackbar's Show call in SetupSnackBar.
		/// </summary>
		private const string CircleCheckIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>";

		#region Public Properties

		[Inject]
		private WizardViewModel ViewModel { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		[Inject]
		private MainLayoutViewModel MainLayoutViewModel { get; set; }

		[Inject]
		private IAppSettingsHelper SettingsHelper { get; set; }

		[Inject]
		private ISnackbar SnackBar { get; set; }

		#endregion

		#region Public Methods

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// The handler is removed in Dispose(bool); without that, the injected view model would
			// keep calling into this component after it is gone.
			ViewModel.OnShowHideSnackBar += ViewModel_OnShowHideSnackBar;
		}

		/// <summary>
		/// Blazor's diffing matches frames between renders by their sequence numbers, so each must
		/// stay a fixed literal. The tree is a heading, then a settings section holding two
		/// MudPaper rows split by a divider, then the optional confirmation card.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "authentication-settings-container");
			builder.AddAttribute(2, ScopeAttribute);

			builder.OpenComponent<MudText>(3);
			builder.AddComponentParameter(4, "Typo", Typo.h4);
			builder.AddComponentParameter(5, "id", "set-up-authentication");
			builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, "Set up authentication")));
			builder.CloseComponent();

			builder.AddMarkupContent(8, " ");

			builder.OpenElement(9, "section");
			builder.AddAttribute(10, "class", "settings");
			builder.AddAttribute(11, ScopeAttribute);

			builder.OpenElement(12, "section");
			builder.AddAttribute(13, ScopeAttribute);

			// Authentication settings row
			builder.OpenComponent<MudPaper>(14);
			builder.AddComponentParameter(15, "Square", true);
			// The text button and the chevron in this row share one handler, so tapping either one
			// navigates.
			builder.AddComponentParameter(16, "ChildContent", (RenderFragment)(paper =>
			{
				RenderNavigationButton(paper, "navigation-button", "authentication-settings-button", "Authentication settings", GoToAuthenticationSettingsPage);
				paper.AddMarkupContent(17, " ");
				RenderChevronButton(paper, GoToAuthenticationSettingsPage);
			}));
			builder.CloseComponent();

			builder.AddMarkupContent(18, " ");

			builder.OpenComponent<CustomizedMudDivider>(19);
			builder.CloseComponent();

			builder.AddMarkupContent(20, " ");

			// Sabre password row
			builder.OpenComponent<MudPaper>(21);
			builder.AddComponentParameter(22, "Square", true);
			builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(paper =>
			{
				RenderNavigationButton(paper, "navigation-button customized-button", "sabre-password-button", "Sabre password", GoToSetupSabrePassword);
				paper.AddMarkupContent(24, " ");
				// Unlike the first row, the Sabre row wraps its chevron in its own section that
				// carries an id.
				paper.OpenElement(25, "section");
				paper.AddAttribute(26, "id", "manage-categories-icon");
				paper.AddAttribute(27, ScopeAttribute);
				RenderChevronButton(paper, GoToSetupSabrePassword);
				paper.CloseElement();
			}));
			builder.CloseComponent();

			// Closes the three nested sections opened at sequences 12, 9 and 0, innermost first.
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// Read on every render, so toggling the flag and calling StateHasChanged is what shows
			// or removes the card.
			if (ViewModel.IsConfirmationPopupVisible)
			{
				builder.OpenComponent<InformationalCard>(28);
				builder.AddComponentParameter(29, "IsDarkMode", ViewModel.UserApplicationConfiguration.IsDark);
				builder.AddComponentParameter(30, "Title", "Disable biometry?");
				builder.AddComponentParameter(31, "Description", "Are you sure you want to disable biometry?");
				builder.AddComponentParameter(32, "ButtonText", "Yes");
				builder.AddComponentParameter(33, "IsCancelButtonVisible", true);
				// Cancel sets the flag to false, while the close handler toggles it; both restore
				// IsBiometricEnabled to true.
				builder.AddComponentParameter(34, "CancelButtonAction", new Action(DiscardChangesAndClosePopup));
				builder.AddComponentParameter(35, "CloseDialogueButtonClickEvent", new Action(CloseVerificationPopup));
				builder.AddComponentParameter(36, "ActionButtonClickEvent", EventCallback.Factory.Create(this, AgreeWithConfirmation));
				builder.CloseComponent();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Both rows use this, changing only class, id, label and handler. Creating the
		/// EventCallback with this as receiver makes Blazor re-render this component after the
		/// click.
		/// </summary>
		private void RenderNavigationButton(RenderTreeBuilder builder, string cssClass, string id, string text, Action onClick)
		{
			builder.OpenComponent<MudButton>(0);
			builder.AddComponentParameter(1, "Variant", Variant.Text);
			builder.AddComponentParameter(2, "Class", cssClass);
			builder.AddComponentParameter(3, "Color", Color.Secondary);
			builder.AddComponentParameter(4, "DisableRipple", true);
			builder.AddComponentParameter(5, "DisableElevation", true);
			builder.AddComponentParameter(6, "FullWidth", true);
			builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
			builder.AddComponentParameter(8, "id", id);
			builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, text)));
			builder.CloseComponent();
		}

		private void RenderChevronButton(RenderTreeBuilder builder, Action onClick)
		{
			builder.OpenComponent<CustomizedMudIconButton>(0);
			builder.AddComponentParameter(1, "Icon", ChevronRightIcon);
			// FontSize is read from MainLayoutViewModel on each render, so a changed size takes
			// effect on the next render.
			builder.AddComponentParameter(2, "FontSize", MainLayoutViewModel.UserApplicationConfiguration.FontSize);
			builder.AddComponentParameter(3, "Classes", "customized-button");
			builder.AddComponentParameter(4, "ClickEvent", EventCallback.Factory.Create(this, onClick));
			builder.CloseComponent();
		}

		private void GoToSetupBiometry()
		{
			// Open the device's settings
			SettingsHelper?.OpenPhoneSettings();
		}

		private void GoToSetupSabrePassword()
		{
			// Only this handler sets IsNavigatedFromWizard; GoToAuthenticationSettingsPage leaves
			// it unchanged.
			MainLayoutViewModel.IsNavigatedFromWizard = true;
			// Goes through the default weak-reference messenger to any recipient registered for
			// UpdateStatusBarMessage.
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));
			MainLayoutViewModel.CurrentPageName = "Sabre password";

			// Navigating to the sabre page using NavigateTo as a way of bypassing the configured initial page and non-auth guard.
			// Cannot push page because of the configured initial page.
			NavigationManager.NavigateTo("/sabre", forceLoad: false, replace: false);
		}

		private void ViewModel_OnShowHideSnackBar(bool isBiometryEnabled)
		{
			// A snackbar is shown here only for true; on false the component just re-renders, and
			// the "Biometry disabled" snackbar comes from AgreeWithConfirmation instead.
			if (isBiometryEnabled)
			{
				SetupSnackBar(isBiometryEnabled);
			}

			StateHasChanged();
		}

		private void SetupSnackBar(bool isBiometryEnabled)
		{
			// The field starts as a new instance, so even the first call has something to hide
			// before it is replaced.
			_customizedMudSnackBar.Hide();
			_message = isBiometryEnabled ? "Biometry enabled" : "Biometry disabled";
			// The returned instance is stored so the next call can hide it.
			_customizedMudSnackBar = _customizedMudSnackBar.CreateSuccessSnackBar(SnackBar, _message, false, null, null);
			_customizedMudSnackBar.Show(Severity.Success, CircleCheckIcon);
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unsubscribe from the view model event when the component is disposed to avoid memory leaks.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// The _disposed guard makes repeated Dispose calls unsubscribe only once.
			if (!_disposed)
			{
				if (disposing)
				{
					ViewModel.OnShowHideSnackBar -= ViewModel_OnShowHideSnackBar;
				}

				_disposed = true;
			}
		}

		/// <summary>
		/// The card is only on screen while the flag is true, so the toggle turns it off; the
		/// disabled snackbar follows.
		/// </summary>
		private void AgreeWithConfirmation()
		{
			// NOTE: This modal will only appear when the user disables biometric authentication.
			ViewModel.IsConfirmationPopupVisible = !ViewModel.IsConfirmationPopupVisible;
			SetupSnackBar(false);
		}

		/// <summary>
		/// Method to close the verification popup.
		/// </summary>
		public void CloseVerificationPopup()
		{
			// Toggles rather than assigns; when called from the visible card this turns the flag
			// from true to false.
			ViewModel.IsConfirmationPopupVisible = !ViewModel.IsConfirmationPopupVisible;

			// Set the toggle back to true
			ViewModel.IsBiometricEnabled = true;

			// Refresh the component
			StateHasChanged();
		}

		/// <summary>
		/// Method to close the verification popup.
		/// </summary>
		public void DiscardChangesAndClosePopup()
		{
			// Set the toggle back to true
			ViewModel.IsBiometricEnabled = true;
			// Assigned directly, so the card closes no matter what the flag held before.
			ViewModel.IsConfirmationPopupVisible = false;

			// Refresh the component
			StateHasChanged();
		}

		/// <summary>
		/// Sends the same status bar message as the Sabre handler but does not set
		/// IsNavigatedFromWizard.
		/// </summary>
		private void GoToAuthenticationSettingsPage()
		{
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));
			MainLayoutViewModel.CurrentPageName = "Authentication settings";

			// Navigating using NavigateTo as a way of bypassing the configured initial page and non-auth guard
			NavigationManager.NavigateTo("/auth-settings", forceLoad: false, replace: false);
		}

		#endregion

		private string _message;
		private bool _disposed;
		private CustomizedMudSnackbar _customizedMudSnackBar = new();
	}
}
