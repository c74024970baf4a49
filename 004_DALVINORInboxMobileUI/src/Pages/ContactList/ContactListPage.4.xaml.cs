/*
 * Builds in code the view for one hotline entry of the contact list. A grid puts the title on the
 * left and a bindable stack of phone numbers on the right, a description goes below, and a
 * separator line closes the entry. Each text size is bound through CreateFontSizeBinding to the
 * page view model's user font size setting.
 */
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

public partial class ContactListPage : ContentPage
{
	public ContactListPage(ContactListViewModel viewModel)
	{
		BindingContext = viewModel;
        InitializeComponent();
	}

	private View CreateHotlineItemView()
	{
		var titleLabel = new Label
		{
			FontAutoScalingEnabled = false,
			FontFamily = "PoppinsSemiBold",
			VerticalTextAlignment = TextAlignment.Center,
			HorizontalOptions = LayoutOptions.StartAndExpand
		};
		Grid.SetColumn(titleLabel, 0);
		titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(HotlineItem.Title)));
		titleLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimary");
		titleLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding("14/16/18"));
		// Only the exact title "Accident Hotline" switches the title to the TextErrorColor
		// resource; any other title keeps TextPrimary.
		titleLabel.Triggers.Add(new DataTrigger(typeof(Label))
		{
			Binding = new Binding(nameof(HotlineItem.Title)),
			Value = "Accident Hotline",
			Setters = { new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("TextErrorColor") } }
		});

		var phoneNumbersLayout = new StackLayout();
		Grid.SetColumn(phoneNumbersLayout, 1);
		phoneNumbersLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(HotlineItem.PhoneNumbers)));
		// Each entry of PhoneNumbers is rendered by CreatePhoneNumberView, which the DataTemplate
		// calls once per item.
		BindableLayout.SetItemTemplate(phoneNumbersLayout, new DataTemplate(CreatePhoneNumberView));

		var headerGrid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(1.5, GridUnitType.Star))
			}
		};
		headerGrid.Children.Add(titleLabel);
		headerGrid.Children.Add(phoneNumbersLayout);

		var descriptionLabel = new Label
		{
			FontAutoScalingEnabled = false
		};
		descriptionLabel.SetBinding(Label.TextProperty, new Binding(nameof(HotlineItem.Description)));
		descriptionLabel.SetDynamicResource(Label.TextColorProperty, "TextSecondary");
		descriptionLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding("10/12/14"));
		// An empty description hides the label, so an entry without one takes no extra height.
		descriptionLabel.Triggers.Add(new DataTrigger(typeof(Label))
		{
			Binding = new Binding(nameof(HotlineItem.Description)),
			Value = "",
			Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
		});

		var contentLayout = new VerticalStackLayout
		{
			Padding = new Thickness(0, 16)
		};
		contentLayout.Children.Add(headerGrid);
		contentLayout.Children.Add(descriptionLabel);

		var separator = new Line();
		separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderStrokeOutlineColor");
		separator.SetDynamicResource(Shape.FillProperty, "BorderStrokeOutlineColor");

		var itemLayout = new VerticalStackLayout();
		itemLayout.Children.Add(contentLayout);
		itemLayout.Children.Add(separator);
		return itemLayout;
	}

	private Binding CreateFontSizeBinding(string fontSizes)
	{
		// Takes the converter from the page's own resources first and from the application's
		// resources only if the page has none.
		var fontSizeConverter = (IValueConverter)(Resources.TryGetValue("FontSizeConverter", out var converter)
			? converter
			: Application.Current?.Resources["FontSizeConverter"]);

		// The item's own binding context is a HotlineItem, so the source walks up to the nearest
		// ancestor whose binding context is a ContactListViewModel. The parameter, such as
		// "14/16/18", goes to the converter unchanged.
		return new Binding(
			"UserConfiguration.FontSize",
			converter: fontSizeConverter,
			converterParameter: fontSizes,
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ContactListViewModel)));
	}
}
