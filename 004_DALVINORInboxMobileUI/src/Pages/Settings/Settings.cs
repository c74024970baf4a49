/*
 * Serves the /application-settings page, whose markup is built by hand in BuildRenderTree from
 * MudBlazor components. It shows a push-notification section with a navigation row and an on/off
 * switch, an appearance section and an authentication section, plus two confirmation cards that
 * appear when flags on SettingsViewModel are true. Click handlers either flip those flags or
 * navigate, usually by sending UpdateStatusBarMessage(false), setting
 * MainLayoutViewModel.CurrentPageName and calling NavigationManager.NavigateTo. OnInitializedAsync
 * subscribes to a view model event and a messenger message, and Dispose removes both
 * subscriptions, so the two must stay paired.
 */
using System;
using System.Threading.Tasks;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Settings
{
	[Route("/application-settings")]
	public class Settings : ComponentBase, IDisposable
	{
		/// <summary>
		/// SVG path markup given as the Icon of the CustomizedMudIconButton in every row that
		/// BuildNavigationItem draws.
		/// </summary>
		private const string NavigationArrowIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

		/// <summary>
		/// SVG path markup that SetupSnackBar passes to Show together with Severity.Success.
		/// </summary>
		private const string SuccessIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.59 8 8-3.59 8-8 8zm4.59-12.42L10 14.17l-2.59-2.58L6 13l4 4 8-8z\"/>";

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		[Inject]
		private SettingsViewModel ViewModel { get; set; }

		[Inject]
		private ISnackbar SnackBar { get; set; }

		[Inject]
		private MainLayoutViewModel MainLayoutViewModel { get; set; }

		[Inject]
		private ManageNotificationsViewModel ManageNotificationsViewModel { get; set; }

		[Inject]
		private IPopupWrapper PopupWrapper { get; set; }

		[Inject]
		private IMainPageNavigationWrapper MainPageNavigation { get; set; }

		[Inject]
		private IStatusBarService StatusBarService { get; set; }

		#region Snackbar

		/// <summary>
		/// SetupSnackBar replaces this with the instance that CreateSuccessSnackBar returns, after
		/// calling Hide on the previous instance.
		/// </summary>
		CustomizedMudSnackbar _customizedMudSnackBar = new CustomizedMudSnackbar();
		/// <summary>
		/// Text of the most recent snackbar, set only by SetupSnackBar.
		/// </summary>
		string _message;

		#endregion Snackbar

		protected override async Task OnInitializedAsync()
		{
			// Dispose removes this exact handler, so each page instance subscribes once and
			// unsubscribes once.
			ViewModel.OnShowHideSnackBar += ViewModel_OnShowHideSnackBar;

			await base.OnInitializedAsync();

			// WeakReferenceMessenger throws if the same recipient registers twice for one message
			// type, so this guard keeps a repeated initialization from failing.
			if (!WeakReferenceMessenger.Default.IsRegistered<UpdateAllowDeviceNotificationsToggleMessage>(this))
			{
				WeakReferenceMessenger.Default.Register<UpdateAllowDeviceNotificationsToggleMessage>(this, async (r, m) =>
				{
					// The message may be sent off the render thread, so InvokeAsync moves
					// StateHasChanged onto the renderer's dispatcher, and the switch then redraws
					// from the view model's current value.
					await InvokeAsync(StateHasChanged);
				});
			}

			// Set only after the message registration is in place.
			ViewModel.AllowedToShowDeviceSettings = true;
		}

		#region Layout

		/// <summary>
		/// Sequence numbers are fixed literals because Blazor compares them between renders to
		/// match elements. Each helper wraps its output in OpenRegion, so its inner numbering can
		/// restart at 0 without clashing with the numbers used here.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "settings-container");

			builder.OpenElement(2, "section");
			builder.AddAttribute(3, "class", "settings-content");

			builder.OpenElement(4, "section");
			builder.AddAttribute(5, "class", "top-settings");

			BuildSectionHeader(builder, 6, "push-section-name-text", ViewModel.ManagePushNotifications);

			builder.OpenElement(7, "section");

			BuildNavigationItem(builder, 8, "navigation-button customized-button", "manage-notifications-button",
								ViewModel.ManagePushButtonText, GoToPushNotification);

			BuildDivider(builder, 9);

			builder.OpenComponent<MudPaper>(10);
			builder.AddAttribute(11, "Square", true);
			builder.AddAttribute(12, "Class", "mud-paper-container mb-3");
			// The method group converts to a RenderFragment, and MudPaper invokes it to draw the
			// notifications button and switch.
			builder.AddAttribute(13, "ChildContent", (RenderFragment)BuildAllowNotificationsContent);
			builder.CloseComponent();

			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(14, "section");
			builder.AddAttribute(15, "class", "settings");

			BuildSectionHeader(builder, 16, "in-appearance-section-text", ViewModel.Appearance);

			builder.OpenElement(17, "section");

			BuildNavigationItem(builder, 18, "navigation-button customized-button", "application-theme-button",
								ViewModel.ManageThemeButtonText, GoToApplicationTheme);

			BuildDivider(builder, 19);

			BuildNavigationItem(builder, 20, "navigation-button", "manage-font-sizes-button",
								ViewModel.ManageFontSizesButtonText, GoToApplicationFontSize);

			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(21, "section");
			builder.AddAttribute(22, "class", "settings");

			BuildSectionHeader(builder, 23, "in-appearance-section-text", ViewModel.ManageAuthenticationText);

			builder.OpenElement(24, "section");

			BuildNavigationItem(builder, 25, "navigation-button", "application-theme-button",
								"Authentication settings", GoToAuthenticationSettingsPage);

			BuildDivider(builder, 26);

			BuildNavigationItem(builder, 27, "navigation-button", "manage-font-sizes-button",
								"Sabre password", GoToSabreSetup);

			BuildDivider(builder, 28);

			BuildNavigationItem(builder, 29, "navigation-button", "manage-font-sizes-button",
								"RES password", GoToRESSetup);

			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			// Both cards are added after every section has closed, so they render as siblings of
			// the settings container. If both flags are true, the RES card comes first.
			if (ViewModel.IsResPasswordSetupConfirmationPopupVisible)
			{
				BuildInformationalCard(builder, 30,
									   "Attention",
									   "Make sure you have access to RES account before continuing. Do you want to add your RES account now?",
									   "Add account",
									   DiscardRESChangesAndClosePopup,
									   CloseRESPasswordVerificationPopup,
									   AgreeWithConfirmationSetupRESPassword);
			}
			if (ViewModel.IsConfirmationPopupVisible)
			{
				BuildInformationalCard(builder, 31,
									   "Disable biometry?",
									   "Are you sure you want to disable biometry?",
									   "Yes",
									   DiscardChangesAndClosePopup,
									   CloseVerificationPopup,
									   AgreeWithConfirmation);
			}
		}

		/// <summary>
		/// Draws a MudText subtitle inside a section. The id is placed on the MudText so each
		/// header can be targeted by that id.
		/// </summary>
		private void BuildSectionHeader(RenderTreeBuilder builder, int sequence, string id, string text)
		{
			builder.OpenRegion(sequence);

			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "settings-header");

			builder.OpenComponent<MudText>(2);
			builder.AddAttribute(3, "Typo", Typo.subtitle2);
			builder.AddAttribute(4, "Color", Color.Tertiary);
			builder.AddAttribute(5, "id", id);
			builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, text)));
			builder.CloseComponent();

			builder.CloseElement();

			builder.CloseRegion();
		}

		private void BuildDivider(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenComponent<CustomizedMudDivider>(sequence);
			builder.CloseComponent();
		}

		/// <summary>
		/// Chosen when the handler returns Task, as GoToPushNotification does. The same delegate is
		/// wrapped twice because the button takes EventCallback&lt;MouseEventArgs&gt; and the icon
		/// takes a plain EventCallback.
		/// </summary>
		private void BuildNavigationItem(RenderTreeBuilder builder, int sequence, string buttonClass, string id, string text, Func<Task> onClick)
		{
			BuildNavigationItem(builder, sequence, buttonClass, id, text,
								EventCallback.Factory.Create<MouseEventArgs>(this, onClick),
								EventCallback.Factory.Create(this, onClick));
		}

		/// <summary>
		/// Synchronous counterpart for Action handlers such as GoToApplicationTheme. It builds the
		/// same pair of callbacks.
		/// </summary>
		private void BuildNavigationItem(RenderTreeBuilder builder, int sequence, string buttonClass, string id, string text, Action onClick)
		{
			BuildNavigationItem(builder, sequence, buttonClass, id, text,
								EventCallback.Factory.Create<MouseEventArgs>(this, onClick),
								EventCallback.Factory.Create(this, onClick));
		}

		/// <summary>
		/// Both the full-width text button and the icon button run the same handler, so a tap on
		/// either one triggers the same navigation. Both callbacks use this page as the receiver,
		/// so the page re-renders after the handler finishes.
		/// </summary>
		private void BuildNavigationItem(RenderTreeBuilder builder, int sequence, string buttonClass, string id, string text,
										 EventCallback<MouseEventArgs> onClick, EventCallback clickEvent)
		{
			builder.OpenRegion(sequence);

			builder.OpenComponent<MudPaper>(0);
			builder.AddAttribute(1, "Square", true);
			builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
			{
				paper.OpenComponent<MudButton>(3);
				paper.AddAttribute(4, "Variant", Variant.Text);
				paper.AddAttribute(5, "Class", buttonClass);
				paper.AddAttribute(6, "Color", Color.Secondary);
				paper.AddAttribute(7, "DisableRipple", true);
				paper.AddAttribute(8, "DisableElevation", true);
				paper.AddAttribute(9, "FullWidth", true);
				paper.AddAttribute(10, "OnClick", onClick);
				paper.AddAttribute(11, "id", id);
				paper.AddAttribute(12, "ChildContent", (RenderFragment)(button => button.AddContent(13, text)));
				paper.CloseComponent();

				paper.OpenComponent<CustomizedMudIconButton>(14);
				paper.AddAttribute(15, "Icon", NavigationArrowIcon);
				// Font size and dark mode are read from MainLayoutViewModel on every render, so a
				// configuration change shows up at the next render.
				paper.AddAttribute(16, "FontSize", MainLayoutViewModel.UserApplicationConfiguration.FontSize);
				paper.AddAttribute(17, "Classes", GetIconColor(MainLayoutViewModel.UserApplicationConfiguration.IsDark));
				paper.AddAttribute(18, "ClickEvent", clickEvent);
				paper.CloseComponent();
			}));
			builder.CloseComponent();

			builder.CloseRegion();
		}

		/// <summary>
		/// The button only carries the label. The value is held by the MudSwitch, which is bound to
		/// ViewModel.IsNotificationsEnabled through Value and ValueChanged.
		/// </summary>
		private void BuildAllowNotificationsContent(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudButton>(0);
			builder.AddAttribute(1, "Variant", Variant.Text);
			builder.AddAttribute(2, "Class", "navigation-button customized-button");
			builder.AddAttribute(3, "Color", Color.Secondary);
			builder.AddAttribute(4, "DisableRipple", true);
			builder.AddAttribute(5, "DisableElevation", true);
			builder.AddAttribute(6, "FullWidth", true);
			builder.AddAttribute(7, "ChildContent", (RenderFragment)(button => button.AddContent(8, "Allow push notifications")));
			builder.CloseComponent();

			builder.OpenComponent<MudSwitch<bool>>(9);
			builder.AddAttribute(10, "Class", "customized-switch");
			builder.AddAttribute(11, "Color", Color.Primary);
			builder.AddAttribute(12, "UnCheckedColor", Color.Tertiary);
			builder.AddAttribute(13, "Value", ViewModel.IsNotificationsEnabled);
			builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
			{
				// The view model receives the new value directly. Because the EventCallback's
				// receiver is this page, Blazor re-renders the page afterwards.
				ViewModel.IsNotificationsEnabled = value;
			}));
			builder.CloseComponent();
		}

		/// <summary>
		/// The cancel and close actions go in as plain Action delegates, so they do not re-render
		/// the page by themselves; the RES handlers call StateHasChanged for that reason. Only the
		/// action button is wrapped in an EventCallback, which re-renders the page after it runs.
		/// </summary>
		private void BuildInformationalCard(RenderTreeBuilder builder, int sequence, string title, string description, string buttonText,
											Action cancelButtonAction, Action closeDialogueButtonClickEvent, Action actionButtonClickEvent)
		{
			builder.OpenRegion(sequence);

			builder.OpenComponent<InformationalCard>(0);
			builder.AddAttribute(1, "IsDarkMode", ViewModel.UserApplicationConfiguration.IsDark);
			builder.AddAttribute(2, "Title", title);
			builder.AddAttribute(3, "Description", description);
			builder.AddAttribute(4, "ButtonText", buttonText);
			builder.AddAttribute(5, "IsCancelButtonVisible", true);
			builder.AddAttribute(6, "CancelButtonAction", cancelButtonAction);
			builder.AddAttribute(7, "CloseDialogueButtonClickEvent", closeDialogueButtonClickEvent);
			builder.AddAttribute(8, "ActionButtonClickEvent", EventCallback.Factory.Create(this, actionButtonClickEvent));
			builder.CloseComponent();

			builder.CloseRegion();
		}

		#endregion Layout

		#region Biometry methods

		/// <summary>
		/// The snackbar is built here only when biometry is enabled; the "disabled" snackbar comes
		/// from AgreeWithConfirmation. The page re-renders in either case, so the card flags are
		/// redrawn.
		/// </summary>
		private async void ViewModel_OnShowHideSnackBar(bool isBiometryEnabled)
		{
			if (isBiometryEnabled)
			{
				SetupSnackBar(isBiometryEnabled);
			}
			await InvokeAsync(StateHasChanged);
		}

		/// <summary>
		/// Example: true gives "Biometry enabled", and false gives "Biometry disabled".
		/// </summary>
		private void SetupSnackBar(bool isBiometryEnabled)
		{
			_customizedMudSnackBar.Hide();

			_message = isBiometryEnabled ? "Biometry enabled" : "Biometry disabled";

			_customizedMudSnackBar = _customizedMudSnackBar.CreateSuccessSnackBar(SnackBar, _message);

			_customizedMudSnackBar.Show(MudBlazor.Severity.Success,
										SuccessIcon);
		}

		private void AgreeWithConfirmation()
		{
			// Toggles the flag, so an open card closes: true becomes false.
			ViewModel.IsConfirmationPopupVisible = !ViewModel.IsConfirmationPopupVisible;

			SetupSnackBar(false);
		}

		/// <summary>
		/// Closing the card with its close button keeps biometry switched on.
		/// </summary>
		public void CloseVerificationPopup()
		{
			ViewModel.IsConfirmationPopupVisible = !ViewModel.IsConfirmationPopupVisible;
			ViewModel.IsBiometricEnabled = true;
		}

		/// <summary>
		/// Sets the flag to false outright instead of toggling it, so the card ends up hidden
		/// whatever its current state.
		/// </summary>
		public void DiscardChangesAndClosePopup()
		{
			ViewModel.IsBiometricEnabled = true;
			ViewModel.IsConfirmationPopupVisible = false;
		}

		#endregion Biometry methods

		/// <summary>
		/// Opens the notifications page through MainPageNavigation with a new
		/// ManageNotificationsPage built from injected services, not through a Blazor route. This
		/// path sends no status bar message and does not change CurrentPageName.
		/// </summary>
		async Task GoToPushNotification()
		{
			await MainPageNavigation.OpenPageAsync(new ManageNotificationsPage(ManageNotificationsViewModel,
																				MainLayoutViewModel,
																				MainPageNavigation,
																				PopupWrapper,
																				StatusBarService));
		}

		private void GoToApplicationTheme()
		{
			// Every route-based navigation here follows the same order: send the status bar
			// message, set the title in MainLayoutViewModel, then navigate with forceLoad false so
			// routing stays client-side.
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));

			MainLayoutViewModel.CurrentPageName = "Theme";

			NavigationManager.NavigateTo("/application-theme", false);
		}

		private void GoToApplicationFontSize()
		{
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));

			MainLayoutViewModel.CurrentPageName = "Text and icon sizes";

			NavigationManager.NavigateTo("/application-text-size", false);
		}

		#region Manage Sabre 

		private void GoToSabreSetup()
		{
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));

			MainLayoutViewModel.CurrentPageName = "Sabre password";

			NavigationManager.NavigateTo("/sabre", false);
		}

		#endregion

		#region Manage Authenticaion 

		private void GoToAuthenticationSettingsPage()
		{
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));

			MainLayoutViewModel.CurrentPageName = "Authentication settings";

			NavigationManager.NavigateTo("/auth-settings", false);
		}

		#endregion

		/// <summary>
		/// Example: isDark false returns "customized-button main-icon-dark", and isDark true
		/// returns just "customized-button".
		/// </summary>
		private string GetIconColor(bool isDark)
		{
			string result;

			if (isDark == false)
			{
				result = "customized-button main-icon-dark";
			}
			else
			{
				result = "customized-button";
			}

			return result;
		}

		#region RES 

		private void GoToRESSetup()
		{
			// A true result means the RES account is empty, so the page goes straight to setup
			// without asking first.
			bool hasEmptyAccount = ViewModel.InvalidateRESAccountState();

			if(hasEmptyAccount)
			{
				NavigateToSetupRESPassword();
				
				return;
			}

			// Otherwise the confirmation card appears on the re-render that follows the click's
			// EventCallback.
			ViewModel.IsResPasswordSetupConfirmationPopupVisible = true;
		}

		private void AgreeWithConfirmationSetupRESPassword() 
		{ 
			// The card is hidden before navigating.
			ViewModel.IsResPasswordSetupConfirmationPopupVisible = false;

			NavigateToSetupRESPassword();
		}

		private void CloseRESPasswordVerificationPopup()
		{
			ViewModel.IsResPasswordSetupConfirmationPopupVisible = false;

			// Called because this runs as a plain Action from InformationalCard, not as an
			// EventCallback.
			StateHasChanged();
		}

		private void DiscardRESChangesAndClosePopup()
		{
			ViewModel.IsResPasswordSetupConfirmationPopupVisible = false;

			StateHasChanged();
		}

		private void NavigateToSetupRESPassword()
		{
			WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(false));

			MainLayoutViewModel.CurrentPageName = "RES password";

			NavigationManager.NavigateTo("/res", false);
		}

		#endregion RES

		#region IDisposable

		/// <summary>
		/// Makes Dispose safe to call more than once: later calls skip the unsubscribe steps.
		/// </summary>
		private bool _disposed = false;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					ViewModel.OnShowHideSnackBar -= ViewModel_OnShowHideSnackBar;

					// Removes this page's handler for this message type, which lets
					// OnInitializedAsync register it again later.
					WeakReferenceMessenger.Default.Unregister<UpdateAllowDeviceNotificationsToggleMessage>(this);
				}

				_disposed = true;
			}
		}

		#endregion IDisposable
	}
}
