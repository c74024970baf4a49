/*
 * Renders the notifications step of the wizard: a heading, a "NOTIFICATIONS" subtitle and one
 * MudPaper row whose text button and chevron icon both open the manage-notifications page. The
 * click handler sets MainLayoutViewModel.IsNavigatedFromWizard and then pushes a new
 * ManageNotificationsPage through IMainPageNavigationWrapper rather than NavigationManager. It
 * builds that page from the services injected here, so the page works on the same view model
 * instances.
 */
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Wizard
{
	public class NotificationSettings : ComponentBase
	{
		/// <summary>
		/// Added as a valueless attribute to every section element this component renders, so all
		/// of them share one marker.
		/// </summary>
		private const string ScopeAttribute = "b-1t9d7mc8pm";

		private const string ChevronRightIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";

		#region Public Properties

		[Inject]
		private ManageNotificationsViewModel ManageNotificationsViewModel { get; set; }

		[Inject]
		private MainLayoutViewModel MainLayoutViewModel { get; set; }

		[Inject]
		private IMainPageNavigationWrapper MainPageNavigation { get; set; }

		[Inject]
		private IPopupWrapper PopupWrapper { get; set; }

		[Inject]
		private IStatusBarService StatusBarService { get; set; }
		#endregion

		#region Public Methods

		/// <summary>
		/// The wizard flag is set before the await, so it is already true when the page is opened.
		/// The new page takes this component's injected instances in constructor order.
		/// </summary>
		private async void GoToPushNotificationsAsync()
		{
			MainLayoutViewModel.IsNavigatedFromWizard = true;
			await MainPageNavigation.OpenPageAsync(new ManageNotifications.ManageNotificationsPage(ManageNotificationsViewModel, MainLayoutViewModel, MainPageNavigation, PopupWrapper, StatusBarService));
		}

		/// <summary>
		/// Sequence numbers are fixed literals that Blazor's diffing uses to match frames across
		/// renders. The paper's content is delegated to RenderManageNotificationsRow.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "section");
			builder.AddAttribute(1, "class", "notification-settings-container");
			builder.AddAttribute(2, ScopeAttribute);

			builder.OpenComponent<MudText>(3);
			builder.AddComponentParameter(4, "Typo", Typo.h4);
			builder.AddComponentParameter(5, "id", "setup-notifications-text");
			builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, "Set up notifications")));
			builder.CloseComponent();

			builder.AddMarkupContent(8, " ");

			builder.OpenElement(9, "section");
			builder.AddAttribute(10, "class", "settings");
			builder.AddAttribute(11, ScopeAttribute);

			// Header section holding only the tertiary-colored subtitle above the row.
			builder.OpenElement(12, "section");
			builder.AddAttribute(13, "class", "settings-header");
			builder.AddAttribute(14, ScopeAttribute);
			builder.OpenComponent<MudText>(15);
			builder.AddComponentParameter(16, "Typo", Typo.subtitle2);
			builder.AddComponentParameter(17, "Color", Color.Tertiary);
			builder.AddComponentParameter(18, "id", "push-section-name-text");
			builder.AddComponentParameter(19, "ChildContent", (RenderFragment)(content => content.AddContent(20, "NOTIFICATIONS")));
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(21, " ");

			builder.OpenElement(22, "section");
			builder.AddAttribute(23, ScopeAttribute);
			builder.OpenComponent<MudPaper>(24);
			builder.AddComponentParameter(25, "Square", true);
			// The method group becomes a RenderFragment that MudPaper invokes with its own
			// builder, so the row's sequence numbers start again at 0.
			builder.AddComponentParameter(26, "ChildContent", (RenderFragment)RenderManageNotificationsRow);
			builder.CloseComponent();
			builder.CloseElement();

			// Closes the settings section and then the outer container opened at sequence 0.
			builder.CloseElement();
			builder.CloseElement();
		}

		#endregion

		/// <summary>
		/// The button and the chevron are bound to the same handler, so tapping either opens the
		/// manage-notifications page.
		/// </summary>
		private void RenderManageNotificationsRow(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MudButton>(0);
			builder.AddComponentParameter(1, "Variant", Variant.Text);
			builder.AddComponentParameter(2, "Class", "navigation-button customized-button");
			builder.AddComponentParameter(3, "Color", Color.Secondary);
			builder.AddComponentParameter(4, "DisableRipple", true);
			builder.AddComponentParameter(5, "DisableElevation", true);
			builder.AddComponentParameter(6, "FullWidth", true);
			builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToPushNotificationsAsync));
			builder.AddComponentParameter(8, "id", "manage-notifications-button");
			builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, "Manage notifications")));
			builder.CloseComponent();

			builder.AddMarkupContent(11, " ");

			builder.OpenElement(12, "section");
			builder.AddAttribute(13, "id", "manage-notifications-icon");
			builder.AddAttribute(14, ScopeAttribute);
			builder.OpenComponent<CustomizedMudIconButton>(15);
			builder.AddComponentParameter(16, "Icon", ChevronRightIcon);
			// Read from MainLayoutViewModel on each render, so a changed font size applies on the
			// next render.
			builder.AddComponentParameter(17, "FontSize", MainLayoutViewModel.UserApplicationConfiguration.FontSize);
			// Created with this as receiver, so Blazor re-renders this component after the click.
			builder.AddComponentParameter(18, "ClickEvent", EventCallback.Factory.Create(this, GoToPushNotificationsAsync));
			builder.CloseComponent();
			builder.CloseElement();
		}
	}
}
