namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList {
    
    
    /// <summary>
    /// ContactListPage
    /// </summary>
    public partial class ContactListPage : global::Microsoft.Maui.Controls.ContentPage {
        private object LoadContactExpanderTemplate() {
            global::CommunityToolkit.Maui.Views.Expander expander = new global::CommunityToolkit.Maui.Views.Expander();
            expander.SetBinding(global::CommunityToolkit.Maui.Views.Expander.IsExpandedProperty, new global::Microsoft.Maui.Controls.Binding("IsExpanded"));
            expander.ExpandedChanged += this.Expander_OnExpandedChanged;

            global::Microsoft.Maui.Controls.VerticalStackLayout header = new global::Microsoft.Maui.Controls.VerticalStackLayout();
            header.BackgroundColor = global::Microsoft.Maui.Graphics.Colors.Transparent;
            {
                global::Microsoft.Maui.Controls.DataTrigger trigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::Microsoft.Maui.Controls.VerticalStackLayout));
                trigger.Binding = new global::Microsoft.Maui.Controls.Binding("IsExpanded");
                trigger.Value = "True";
                trigger.Setters.Add(new global::Microsoft.Maui.Controls.Setter {
                    Property = global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty,
                    Value = new global::Microsoft.Maui.Controls.Internals.DynamicResource("BackgroundSecondary")
                });
                header.Triggers.Add(trigger);
            }
            {
                global::Microsoft.Maui.Controls.Shapes.Line topLine = new global::Microsoft.Maui.Controls.Shapes.Line();
                topLine.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BorderStrokeOutlineColor");
                topLine.SetDynamicResource(global::Microsoft.Maui.Controls.Shapes.Shape.FillProperty, "BorderStrokeOutlineColor");
                header.Children.Add(topLine);
            }
            {
                global::Microsoft.Maui.Controls.StackLayout titleRow = new global::Microsoft.Maui.Controls.StackLayout();
                titleRow.Orientation = global::Microsoft.Maui.Controls.StackOrientation.Horizontal;
                {
                    global::Microsoft.Maui.Controls.Label title = new global::Microsoft.Maui.Controls.Label();
                    title.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Title"));
                    title.Padding = new global::Microsoft.Maui.Thickness(16D);
                    title.FontAutoScalingEnabled = false;
                    title.FontFamily = "PoppinsRegular";
                    title.VerticalTextAlignment = global::Microsoft.Maui.TextAlignment.Center;
                    title.HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.StartAndExpand;
                    title.SetDynamicResource(global::Microsoft.Maui.Controls.Label.TextColorProperty, "TextPrimary");

                    object fontSizeConverter;
                    if (!this.Resources.TryGetValue("FontSizeConverter", out fontSizeConverter))
                        global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue("FontSizeConverter", out fontSizeConverter);
                    title.SetBinding(global::Microsoft.Maui.Controls.Label.FontSizeProperty, new global::Microsoft.Maui.Controls.Binding(
                        "UserConfiguration.FontSize",
                        converter: fontSizeConverter as global::Microsoft.Maui.Controls.IValueConverter,
                        converterParameter: "14/16/18",
                        source: new global::Microsoft.Maui.Controls.RelativeBindingSource(
                            global::Microsoft.Maui.Controls.RelativeBindingSourceMode.FindAncestorBindingContext,
                            typeof(global::DALVINOR.Inbox.Mobile.UI.ViewModels.ContactListViewModel))));
                    {
                        global::Microsoft.Maui.Controls.DataTrigger trigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::Microsoft.Maui.Controls.Label));
                        trigger.Binding = new global::Microsoft.Maui.Controls.Binding("IsExpanded");
                        trigger.Value = "True";
                        trigger.Setters.Add(new global::Microsoft.Maui.Controls.Setter {
                            Property = global::Microsoft.Maui.Controls.Label.TextColorProperty,
                            Value = new global::Microsoft.Maui.Controls.Internals.DynamicResource("MainInteraction")
                        });
                        title.Triggers.Add(trigger);
                    }
                    titleRow.Children.Add(title);
                }
                {
                    global::Microsoft.Maui.Controls.Button expandButton = new global::Microsoft.Maui.Controls.Button();
                    expandButton.IsEnabled = false;
                    expandButton.LineBreakMode = global::Microsoft.Maui.LineBreakMode.TailTruncation;
                    expandButton.FontAutoScalingEnabled = false;
                    expandButton.InputTransparent = true;
                    expandButton.BackgroundColor = global::Microsoft.Maui.Graphics.Colors.Transparent;
                    expandButton.SetDynamicResource(global::Microsoft.Maui.Controls.Button.TextColorProperty, "MainInteraction");
                    expandButton.SetDynamicResource(global::Microsoft.Maui.Controls.Button.ImageSourceProperty, "ExpandMoreIconSource");
                    {
                        global::Microsoft.Maui.Controls.DataTrigger trigger = new global::Microsoft.Maui.Controls.DataTrigger(typeof(global::Microsoft.Maui.Controls.Button));
                        trigger.Binding = new global::Microsoft.Maui.Controls.Binding("IsExpanded");
                        trigger.Value = "True";
                        trigger.Setters.Add(new global::Microsoft.Maui.Controls.Setter {
                            Property = global::Microsoft.Maui.Controls.Button.ImageSourceProperty,
                            Value = new global::Microsoft.Maui.Controls.Internals.DynamicResource("ExpandLessIconSource")
                        });
                        expandButton.Triggers.Add(trigger);
                    }
                    titleRow.Children.Add(expandButton);
                }
                header.Children.Add(titleRow);
            }
            {
                global::Microsoft.Maui.Controls.Shapes.Line bottomLine = new global::Microsoft.Maui.Controls.Shapes.Line();
                bottomLine.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, "BorderStrokeOutlineColor");
                bottomLine.SetDynamicResource(global::Microsoft.Maui.Controls.Shapes.Shape.FillProperty, "BorderStrokeOutlineColor");
                header.Children.Add(bottomLine);
            }
            expander.Header = header;

            global::Microsoft.Maui.Controls.VerticalStackLayout contactItems = new global::Microsoft.Maui.Controls.VerticalStackLayout();
            contactItems.SetBinding(global::Microsoft.Maui.Controls.BindableLayout.ItemsSourceProperty, new global::Microsoft.Maui.Controls.Binding("ContactItems"));
            global::Microsoft.Maui.Controls.BindableLayout.SetItemTemplate(contactItems, new global::Microsoft.Maui.Controls.DataTemplate(this.LoadContactItemTemplate));
            expander.Content = contactItems;

            return expander;
        }
    }
}
