/*
 * Builds, in code, the visual tree for one contact entry in the popup: a name heading, three
 * tappable rows for calling, emailing and texting, and a divider line beneath. Text values bind to
 * the entry itself. Commands and font sizes bind to the nearest ancestor whose binding context is
 * a MyDomicileRepViewModel. The font-size converter is looked up by key while the template loads.
 */
using System.Collections.Generic;
using DALVINOR.Inbox.Mobile.Infrastructure.ContactList.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep {
    public partial class MyDomicileRepPopup : global::CommunityToolkit.Maui.Views.Popup {

        private sealed partial class wf
        {
            /// <summary>
            /// Returns a new element tree on each call, so every item gets its own controls and
            /// bindings. It throws if the converter resource can't be found.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var verticalStackLayout = new VerticalStackLayout();

                // Row 0 sizes to the name, and rows 1 to 3 share the remaining height equally
                // among the action rows.
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Star)),
                    RowSpacing = 8D,
                    Padding = new Thickness(0D, 16D)
                };

                var nameLabel = new Label
                {
                    FontAutoScalingEnabled = false,
                    FontFamily = "PoppinsSemiBold"
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumnSpan(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ContactItem.TitleAndFullName)));
                nameLabel.SetDynamicResource(Label.TextColorProperty, "TextPrimary");
                nameLabel.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding("16/18/20"));
                grid.Children.Add(nameLabel);

                var phoneLabel = CreateActionLabel();
                phoneLabel.SetBinding(Label.TextProperty, new Binding(nameof(ContactItem.OfficialPhone)));
                // The command comes from the view model, but its parameter binds to the item, so a
                // tap passes this contact's phone number.
                grid.Children.Add(CreateActionRow(1, "DialPhoneNumberCommand", nameof(ContactItem.OfficialPhone), "PhoneIconSource", phoneLabel));

                var emailLabel = CreateActionLabel();
                emailLabel.SetBinding(Label.TextProperty, new Binding(nameof(ContactItem.OfficialEmail)));
                grid.Children.Add(CreateActionRow(2, "OpenDefaultEmailAppCommand", nameof(ContactItem.OfficialEmail), "EmailIconSource", emailLabel));

                var smsLabel = CreateActionLabel();
                smsLabel.Text = "Send Text";
                // This row shows fixed text and reuses OfficialPhone as its command parameter.
                grid.Children.Add(CreateActionRow(3, "SendSmsCommand", nameof(ContactItem.OfficialPhone), "SmsIconSource", smsLabel));

                verticalStackLayout.Children.Add(grid);

                var line = new Line();
                line.SetDynamicResource(VisualElement.BackgroundColorProperty, "BorderStrokeOutlineColor");
                line.SetDynamicResource(Shape.FillProperty, "BorderStrokeOutlineColor");
                verticalStackLayout.Children.Add(line);

                return verticalStackLayout;
            }

            /// <summary>
            /// Places an icon and a label in a two-column grid in the given outer row. The icon
            /// column sizes to the image, the label takes the rest, and the whole row aligns to the
            /// right edge.
            /// </summary>
            private Grid CreateActionRow(int row, string commandPath, string commandParameterPath, string iconResourceKey, Label label)
            {
                var rowGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)),
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(rowGrid, row);

                // Press feedback fades the row to 60% opacity and scales it to 98%, animating over
                // 250 ms.
                rowGrid.Behaviors.Add(new TouchBehavior
                {
                    DefaultAnimationDuration = 250,
                    DefaultAnimationEasing = Easing.CubicInOut,
                    PressedOpacity = 0.6,
                    PressedScale = 0.98
                });

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: CreateViewModelSource()));
                // With no source set, this path resolves against the template's binding context,
                // the contact item, rather than the view model.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(commandParameterPath));
                rowGrid.GestureRecognizers.Add(tapGestureRecognizer);

                var icon = new Image();
                Grid.SetColumn(icon, 0);
                icon.SetDynamicResource(Image.SourceProperty, iconResourceKey);
                rowGrid.Children.Add(icon);

                Grid.SetColumn(label, 1);
                rowGrid.Children.Add(label);

                return rowGrid;
            }

            /// <summary>
            /// Long values are cut at the end with an ellipsis, and the text is indented 10 units
            /// from the icon.
            /// </summary>
            private Label CreateActionLabel()
            {
                var label = new Label
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    FontAutoScalingEnabled = false,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    BackgroundColor = Colors.Transparent,
                    FontFamily = "PoppinsRegular"
                };
                label.SetDynamicResource(Label.TextColorProperty, "MainInteraction");
                label.SetBinding(Label.FontSizeProperty, CreateFontSizeBinding("14/16/18"));
                return label;
            }

            /// <summary>
            /// Binds to the view model's FontSize, and the slash-separated string goes to the
            /// converter as its parameter.
            /// </summary>
            private Binding CreateFontSizeBinding(string converterParameter)
            {
                return new Binding(
                    "FontSize",
                    converter: (IValueConverter)FindStaticResource("FontSizeConverter"),
                    converterParameter: converterParameter,
                    source: CreateViewModelSource());
            }

            private static RelativeBindingSource CreateViewModelSource()
            {
                // Bindings using this source stay unresolved until such an ancestor appears in the
                // visual tree.
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyDomicileRepViewModel));
            }

            private object FindStaticResource(string key)
            {
                // The first parent holding the key wins over later parents and over application
                // resources. Providers whose dictionary hasn't been created are skipped.
                foreach (var parent in parentValues)
                {
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // Throwing here aborts template loading, so the key must exist somewhere in this
                // chain.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
