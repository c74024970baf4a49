/*
 * Builds the row shown for each contact: a two-column grid with a title label and a button that
 * shows the contact's link next to a phone icon. Title and Link bind to the row's own item. The
 * font size and the dial command bind to the nearest ancestor whose binding context is a
 * ContactListViewModel. Static resources such as the font size converter are fetched once, while
 * the row is built, through FindStaticResource, which searches the parent chain before the
 * application resources.
 */
namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList
{
    public partial class ContactListPage : global::Microsoft.Maui.Controls.ContentPage
    {
        private sealed partial class xy
        {
            internal sealed partial class xz
            {
                internal sealed partial class ya
                {
                    /// <summary>
                    /// Returns a new grid on every call, so each row gets its own controls.
                    /// </summary>
                    internal object LoadDataTemplate()
                    {
                        var listItemTemplate = new global::Microsoft.Maui.Controls.Grid();
                        // Star against 2*Star splits the width one to two: in a 300-unit row, the
                        // title column gets 100 and the button column gets 200.
                        listItemTemplate.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection
                        {
                            new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                            new global::Microsoft.Maui.Controls.ColumnDefinition(new global::Microsoft.Maui.GridLength(2, global::Microsoft.Maui.GridUnitType.Star)),
                        };
                        // Thickness(0, 10) adds 10 units above and below the row and no side
                        // padding, so the two columns share the full width.
                        listItemTemplate.Padding = new global::Microsoft.Maui.Thickness(0, 10);

                        var titleLabel = new global::Microsoft.Maui.Controls.Label();
                        titleLabel.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
                        titleLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Title"));
                        // Auto-scaling is off because the size comes from the FontSize binding
                        // below rather than from the system text-size setting.
                        titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontAutoScalingEnabledProperty, false);
                        titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.FontFamilyProperty, "PoppinsSemiBold");
                        titleLabel.SetValue(global::Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.Center);
                        titleLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.StartAndExpand);
                        // A dynamic resource keeps following the TextPrimary key if the resource
                        // dictionaries change after the row is built, unlike the converter, which
                        // is looked up only once.
                        titleLabel.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "TextPrimary");
                        // The row's binding context is the contact, so the size setting is read
                        // from the ancestor view model. The 14/16/18 string is handed to the
                        // converter unchanged as its parameter.
                        titleLabel.SetBinding(global::Microsoft.Maui.Controls.Label.FontSizeProperty, new global::Microsoft.Maui.Controls.Binding(
                            "UserConfiguration.FontSize",
                            converter: (global::Microsoft.Maui.Controls.IValueConverter)FindStaticResource("FontSizeConverter"),
                            converterParameter: "14/16/18",
                            source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::DALVINOR.Inbox.Mobile.UI.ViewModels.ContactListViewModel))));
                        listItemTemplate.Children.Add(titleLabel);

                        var actionButton = new global::Microsoft.Maui.Controls.Button();
                        actionButton.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
                        actionButton.SetBinding(global::Microsoft.Maui.Controls.Button.TextProperty, new global::Microsoft.Maui.Controls.Binding("Link"));
                        actionButton.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
                        // Long links are cut at the end, so the button stays inside its column.
                        actionButton.SetValue(global::Microsoft.Maui.Controls.Button.LineBreakModeProperty, global::Microsoft.Maui.LineBreakMode.TailTruncation);
                        actionButton.SetValue(global::Microsoft.Maui.Controls.Button.FontAutoScalingEnabledProperty, false);
                        // The command is defined on the view model, not on the contact, so its
                        // source is found by ancestor type.
                        actionButton.SetBinding(global::Microsoft.Maui.Controls.Button.CommandProperty, new global::Microsoft.Maui.Controls.Binding(
                            "DialPhoneNumberCommand",
                            source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::DALVINOR.Inbox.Mobile.UI.ViewModels.ContactListViewModel))));
                        // Link is both the button text and the command parameter, so
                        // DialPhoneNumberCommand receives exactly the value the user sees and
                        // taps.
                        actionButton.SetBinding(global::Microsoft.Maui.Controls.Button.CommandParameterProperty, new global::Microsoft.Maui.Controls.Binding("Link"));
                        actionButton.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Microsoft.Maui.Graphics.Colors.Transparent);
                        actionButton.SetDynamicResource(global::Microsoft.Maui.Controls.Button.TextColorProperty, "MainInteraction");
                        actionButton.SetBinding(global::Microsoft.Maui.Controls.Button.FontSizeProperty, new global::Microsoft.Maui.Controls.Binding(
                            "UserConfiguration.FontSize",
                            converter: (global::Microsoft.Maui.Controls.IValueConverter)FindStaticResource("FontSizeConverter"),
                            converterParameter: "14/16/18",
                            source: new global::Microsoft.Maui.Controls.RelativeBindingSource(global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext, typeof(global::DALVINOR.Inbox.Mobile.UI.ViewModels.ContactListViewModel))));
                        actionButton.SetDynamicResource(global::Microsoft.Maui.Controls.Button.ImageSourceProperty, "PhoneIconSource");
                        listItemTemplate.Children.Add(actionButton);

                        return listItemTemplate;
                    }

                    /// <summary>
                    /// Checks each entry of parentValues in order, then the current application's
                    /// resources. A missing key throws KeyNotFoundException and stops the row from
                    /// being built, so every key used above must exist in one of these places.
                    /// </summary>
                    private object FindStaticResource(string key)
                    {
                        foreach (var parent in parentValues)
                        {
                            // Earlier entries win: the first parent that holds the key supplies
                            // the value, even if a later parent or the application also defines
                            // it.
                            if (parent is global::Microsoft.Maui.Controls.VisualElement element && element.Resources.TryGetValue(key, out var elementValue))
                                return elementValue;
                            if (parent is global::Microsoft.Maui.Controls.ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                                return dictionaryValue;
                        }
                        // Application.Current can be null, so it is checked before its resources
                        // are read.
                        var application = global::Microsoft.Maui.Controls.Application.Current;
                        if (application != null && application.Resources.TryGetValue(key, out var applicationValue))
                            return applicationValue;
                        throw new global::System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
                    }
                }
            }
        }
    }
}
