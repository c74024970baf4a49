/*
 * Builds one contact's detail panel in code rather than markup: name, divider, an official phone
 * row, a personal phone list, an email row and a list of links. Each view binds to properties of a
 * ContactItem, which it gets from the inherited binding context. Commands and font size are read
 * from the ancestor whose binding context is a ContactListViewModel. The phone rows switch on the
 * Title of the enclosing ContactExpander context. Converters come from FindResource, which looks
 * in page resources first and then in application resources.
 */
using System;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList
{
    public partial class ContactListPage : ContentPage
    {
        /// <summary>
        /// Compared with the ContactExpander Title. On a match the official phone row is shown and
        /// the personal phone list is hidden; any other title does the reverse.
        /// </summary>
        private const string NationalHeadquarters = "NATIONAL HQ";
        /// <summary>
        /// Passed unchanged as the converter parameter to every font-size binding, so all text in
        /// the panel is sized from the same parameter.
        /// </summary>
        private const string FontSizes = "14/16/18";

        /// <summary>
        /// Each call creates a new control tree with its own NameScope. This means repeated calls
        /// never register "ConstrainedView" twice in one scope, which would throw.
        /// </summary>
        private View CreateContactDetailsView()
        {
            var layout = new VerticalStackLayout { Padding = new Thickness(16) };
            var nameScope = new NameScope();
            NameScope.SetNameScope(layout, nameScope);

            var nameLabel = new Label
            {
                FontAutoScalingEnabled = false,
                Margin = new Thickness(0, 0, 0, 11),
                FontFamily = "PoppinsSemiBold",
                VerticalTextAlignment = TextAlignment.Center
            };
            // The path is relative to the inherited binding context, so nothing shows until a
            // ContactItem is set as that context.
            nameLabel.SetBinding(Label.TextProperty, nameof(ContactItem.TitleAndFullName));
            nameLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimary");
            nameLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding());
            layout.Children.Add(nameLabel);

            var separator = new Line();
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderStrokeOutlineColor");
            separator.SetDynamicResource(Shape.FillProperty, "BorderStrokeOutlineColor");
            layout.Children.Add(separator);

            // Starts hidden. The trigger below makes it visible only while both conditions hold,
            // and it falls back to hidden when either one stops holding. The columns split 1:2, so
            // with a 400-wide panel (368 after the 16 padding on each side) the label gets about
            // 123 and the button about 245.
            var officialPhoneGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star))
                },
                Padding = new Thickness(0, 10),
                IsVisible = false
            };
            var officialPhoneTrigger = new MultiTrigger(typeof(Grid))
            {
                Conditions =
                {
                    new BindingCondition
                    {
                        // The first condition matches when OfficialPhone is neither null nor
                        // empty. The second matches when the expander Title equals
                        // NationalHeadquarters.
                        Binding = new Binding(
                            nameof(ContactItem.OfficialPhone),
                            converter: (IValueConverter)FindResource("IsStringNullOrEmptyConverter")),
                        Value = "False"
                    },
                    new BindingCondition
                    {
                        Binding = new Binding("Title", source: FromAncestorContext(typeof(ContactExpander))),
                        Value = NationalHeadquarters
                    }
                },
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
            };
            officialPhoneGrid.Triggers.Add(officialPhoneTrigger);

            var officialPhoneLabel = new Label
            {
                Text = "DALVINOR",
                FontAutoScalingEnabled = false,
                FontFamily = "PoppinsSemiBold",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(officialPhoneLabel, 0);
            officialPhoneLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimary");
            officialPhoneLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding());
            officialPhoneGrid.Children.Add(officialPhoneLabel);

            var officialPhoneButton = new Button
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false,
                BackgroundColor = Colors.Transparent
            };
            Grid.SetColumn(officialPhoneButton, 1);
            // For a numeric value such as 5551234567, this format renders "555 123 4567".
            officialPhoneButton.SetBinding(Button.TextProperty, new Binding(nameof(ContactItem.OfficialPhone), stringFormat: "{0:### ### ####}"));
            // The command lives on the list view model, not on the contact, so it is found through
            // the ancestor binding context.
            officialPhoneButton.SetBinding(Button.CommandProperty, new Binding("DialPhoneNumberCommand", source: FromAncestorContext(typeof(ContactListViewModel))));
            // The parameter is the raw OfficialPhone value, not the formatted button text.
            officialPhoneButton.SetBinding(Button.CommandParameterProperty, nameof(ContactItem.OfficialPhone));
            officialPhoneButton.SetDynamicResource(Button.TextColorProperty, "MainInteraction");
            officialPhoneButton.SetBinding(Button.FontSizeProperty, CreateFontSizeBinding());
            officialPhoneButton.SetDynamicResource(Button.ImageSourceProperty, "PhoneIconSource");
            officialPhoneGrid.Children.Add(officialPhoneButton);
            layout.Children.Add(officialPhoneGrid);

            var phonesLayout = new VerticalStackLayout();
            // Shown only when Phones has items. The trigger below also hides it under
            // NationalHeadquarters, where the official phone row takes its place.
            phonesLayout.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding(nameof(ContactItem.Phones), converter: (IValueConverter)FindResource("IsListNotNullOrEmptyConverter")));
            phonesLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ContactItem.Phones));
            // Each entry in Phones gets a view built by CreatePhoneItemView.
            BindableLayout.SetItemTemplate(phonesLayout, new DataTemplate(CreatePhoneItemView));
            var phonesTrigger = new DataTrigger(typeof(VerticalStackLayout))
            {
                Binding = new Binding("Title", source: FromAncestorContext(typeof(ContactExpander))),
                Value = NationalHeadquarters,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            };
            phonesLayout.Triggers.Add(phonesTrigger);
            layout.Children.Add(phonesLayout);

            // Columns split 1:3; at the same 368 usable width, that gives about 92 for the label
            // and 276 for the button.
            var emailGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(3, GridUnitType.Star))
                },
                Padding = new Thickness(0, 10)
            };
            // The grid is visible by default. This trigger hides the whole email row while
            // OfficialEmail is null or empty.
            var emailTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding(
                    nameof(ContactItem.OfficialEmail),
                    converter: (IValueConverter)FindResource("IsStringNullOrEmptyConverter")),
                Value = "True",
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            };
            emailGrid.Triggers.Add(emailTrigger);

            var emailLabel = new Label
            {
                Text = "Email",
                FontAutoScalingEnabled = false,
                FontFamily = "PoppinsSemiBold",
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(emailLabel, 0);
            emailLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimary");
            emailLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding());
            emailGrid.Children.Add(emailLabel);

            // Wraps the email button and registers the wrapper under "ConstrainedView" in this
            // panel's name scope, so it can be looked up by that name from the layout.
            var constrainedView = new ContentView { StyleId = "ConstrainedView" };
            nameScope.RegisterName("ConstrainedView", constrainedView);
            Grid.SetColumn(constrainedView, 1);

            var emailButton = new Button
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.End,
                FontAutoScalingEnabled = false,
                BackgroundColor = Colors.Transparent
            };
            // No format is applied; the email text appears as is and also serves as the command
            // parameter.
            emailButton.SetBinding(Button.TextProperty, nameof(ContactItem.OfficialEmail));
            emailButton.SetBinding(Button.CommandProperty, new Binding("OpenDefaultEmailAppCommand", source: FromAncestorContext(typeof(ContactListViewModel))));
            emailButton.SetBinding(Button.CommandParameterProperty, nameof(ContactItem.OfficialEmail));
            emailButton.SetDynamicResource(Button.TextColorProperty, "MainInteraction");
            emailButton.SetDynamicResource(Button.ImageSourceProperty, "EmailIconSource");
            emailButton.SetBinding(Button.FontSizeProperty, CreateFontSizeBinding());
            constrainedView.Content = emailButton;
            emailGrid.Children.Add(constrainedView);
            layout.Children.Add(emailGrid);

            var linksLayout = new VerticalStackLayout();
            // The links list has no visibility binding. An empty or null OfficialLinks simply
            // produces no children.
            linksLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ContactItem.OfficialLinks));
            BindableLayout.SetItemTemplate(linksLayout, new DataTemplate(CreateLinkItemView));
            layout.Children.Add(linksLayout);

            return layout;
        }

        /// <summary>
        /// A new Binding is returned on each call, so every text element gets its own instance. It
        /// reads UserConfiguration.FontSize from the ContactListViewModel context and converts it
        /// with FontSizes as the parameter.
        /// </summary>
        private Binding CreateFontSizeBinding() => new Binding(
            "UserConfiguration.FontSize",
            converter: (IValueConverter)FindResource("FontSizeConverter"),
            converterParameter: FontSizes,
            source: FromAncestorContext(typeof(ContactListViewModel)));

        /// <summary>
        /// Resolves to the binding context of the nearest ancestor whose BindingContext is of
        /// ancestorType. Until the view is attached under such an ancestor, the binding has no
        /// source value.
        /// </summary>
        private static RelativeBindingSource FromAncestorContext(Type ancestorType) =>
            new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, ancestorType);

        /// <summary>
        /// A key found in the page's own Resources wins. Otherwise the application dictionary is
        /// indexed; if Application.Current is null the result is null, and the cast at the call
        /// sites then yields a binding with no converter.
        /// </summary>
        private object FindResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key];
    }
}
