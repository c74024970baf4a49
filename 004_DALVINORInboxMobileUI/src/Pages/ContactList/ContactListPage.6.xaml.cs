/*
 * Builds the item template for contact links, in which each link becomes a padded layout holding
 * one transparent button that shows the link's title and, when tapped, hands the link to a command
 * on the nearest ancestor ContactListViewModel.
 */
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList
{
	public partial class ContactListPage : Microsoft.Maui.Controls.ContentPage
	{
		private DataTemplate CreateContactLinkTemplate()
		{
			return new DataTemplate(() =>
			{
				var linkLayout = new StackLayout
				{
					Padding = new Thickness(0d, 10d)
				};

				var linkButton = new Button
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					HorizontalOptions = LayoutOptions.End,
					FontAutoScalingEnabled = false,
					BackgroundColor = Colors.Transparent
				};

				linkButton.SetBinding(Button.TextProperty, new Binding(nameof(ContactLink.Title)));
				// The item's binding context is the ContactLink, so the command has to be looked
				// up on the ancestor view model through a relative source.
				linkButton.SetBinding(Button.CommandProperty, new Binding(
					"NavigateToLinkCommand",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ContactListViewModel))));
				linkButton.SetBinding(Button.CommandParameterProperty, new Binding(nameof(ContactLink.Link)));
				// A dynamic resource makes the colour follow later replacements of that resource
				// key.
				linkButton.SetDynamicResource(Button.TextColorProperty, "MainInteraction");
				// The converter is resolved when the template is built, and its parameter string
				// is passed to it unchanged.
				linkButton.SetBinding(Button.FontSizeProperty, new Binding(
					"UserConfiguration.FontSize",
					converter: (IValueConverter)FindResource("FontSizeConverter"),
					converterParameter: "14/16/18",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ContactListViewModel))));
				linkButton.SetDynamicResource(Button.ImageSourceProperty, "LinkIconSource");

				linkLayout.Children.Add(linkButton);
				return linkLayout;
			});
		}

		private object FindResource(string key)
		{
			// Page resources take precedence. Without a page entry, the application dictionary is
			// used, and the result is null when there is no current application.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}

			return Application.Current?.Resources[key];
		}
	}
}
