/*
 * Builds the view tree for one row of a draggable side-menu list. The row is a vertical
 * StackLayout that is visible only while the item's IsUnCollapsed is true, and its background
 * color follows data triggers on the item's drag state. Drag and drop gestures, sizes, colors and
 * the hide/show tap are bound through AncestorBinding to the nearest MainLayoutViewModel ancestor,
 * while the title, icons and flags bind to the item itself. The helpers build those bindings and
 * triggers. ProvideStaticResource resolves the "StringTrimmed" converter and the "NavBarIconFrame"
 * style against a parent chain that PrependParents assembles, with the nearest element first.
 */
using System;
using System.Reflection;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace __XamlGeneratedCode__
{
    public partial class __TypeBBDB23DF3ED8695D : ResourceDictionary
    {
        private sealed partial class bz
        {
            /// <summary>
            /// Returns a new tree on every call, so rows never share controls. Every element gets
            /// its own NameScope through itemLayout.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var itemLayout = new StackLayout();
                var itemScope = new NameScope();
                NameScope.SetNameScope(itemLayout, itemScope);
                itemLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUnCollapsed"));
                itemLayout.Orientation = StackOrientation.Vertical;
                // Each trigger sets the row background while the named item property matches the
                // given value. The colors come from the MainLayoutViewModel ancestor rather than
                // from the item.
                itemLayout.Triggers.Add(CreateDataTrigger(typeof(StackLayout), "CanBeDragged", "False", VisualElement.BackgroundColorProperty, AncestorBinding("MenuItemSelectedBackground")));
                itemLayout.Triggers.Add(CreateDataTrigger(typeof(StackLayout), "CanBeDragged", "True", VisualElement.BackgroundColorProperty, AncestorBinding("ManagebleItemBackground")));
                itemLayout.Triggers.Add(CreateDataTrigger(typeof(StackLayout), "IsBeingDragged", "True", VisualElement.BackgroundColorProperty, AncestorBinding("DraggedItemBackground")));
                itemLayout.Triggers.Add(CreateDataTrigger(typeof(StackLayout), "IsHidden", "True", VisualElement.BackgroundColorProperty, AncestorBinding("MenuItemSelectedBackground")));

                var dragRecognizer = new DragGestureRecognizer();
                // CanDrag follows the item's CanBeDragged flag, so only draggable items start a
                // drag.
                dragRecognizer.SetBinding(DragGestureRecognizer.CanDragProperty, new Binding("CanBeDragged"));
                dragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, AncestorBinding("ItemDragged"));
                // The "." path passes the item itself as the command parameter, so ItemDragged
                // knows which row is moving.
                dragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(dragRecognizer);

                var dropRecognizer = new DropGestureRecognizer();
                // Every row accepts drops. Leave, over and drop events each send the row's own
                // item, so the view model can compare it with the item being dragged.
                dropRecognizer.AllowDrop = true;
                dropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, AncestorBinding("ItemDragLeave"));
                dropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
                dropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, AncestorBinding("ItemDraggedOver"));
                dropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
                dropRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, AncestorBinding("ItemDropped"));
                dropRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(dropRecognizer);

                var rowGrid = new Grid();
                // The row height is the view model's NavBarHeight, not a value taken from the
                // content.
                rowGrid.SetBinding(VisualElement.HeightRequestProperty, AncestorBinding("NavBarHeight"));
                // The star weights split the width 0.8 to 0.2. For example, a 300-unit row gives
                // 240 to the title and 60 to the visibility toggle.
                rowGrid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition[]
                {
                    new ColumnDefinition(new GridLength(0.8, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0.2, GridUnitType.Star))
                });

                var titleLayout = new HorizontalStackLayout();
                titleLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                titleLayout.VerticalOptions = LayoutOptions.FillAndExpand;

                var iconImage = new Image();
                var iconSourceBinding = new BindingExtension();
                // The elements must already exist and be listed nearest first, because the static
                // resource lookup searches this chain outward for the key before it reaches
                // parentValues.
                object[] converterParents = PrependParents(parentValues, iconSourceBinding, iconImage, titleLayout, rowGrid, itemLayout);
                var converterScopes = new NameScope[] { itemScope, itemScope, itemScope, itemScope, itemScope, itemScope, _scope111, _scope0 };
                // The cast needs the "StringTrimmed" resource to implement IValueConverter,
                // otherwise an InvalidCastException is thrown.
                iconSourceBinding.Converter = (IValueConverter)ProvideStaticResource("StringTrimmed", converterParents, typeof(BindingExtension).GetRuntimeProperty("Converter"), converterScopes, 209, 25);
                iconSourceBinding.Path = "IconSource";
                // The extension is completed only after Converter and Path are set, and the
                // resulting binding is then applied to Source.
                iconImage.SetBinding(Image.SourceProperty, ((IMarkupExtension<BindingBase>)iconSourceBinding).ProvideValue(null));
                iconImage.SetBinding(VisualElement.HeightRequestProperty, AncestorBinding("SideMenuIconSize"));
                iconImage.SetBinding(VisualElement.WidthRequestProperty, AncestorBinding("SideMenuIconSize"));
                iconImage.VerticalOptions = LayoutOptions.Center;
                // This adds 16 units on the left and right and none above or below.
                iconImage.Margin = new Thickness(16, 0);
                // While the item is being dragged, the bound icon is replaced by the
                // "drag_indicator_active" file image.
                iconImage.Triggers.Add(CreateDataTrigger(typeof(Image), "IsBeingDragged", "True", Image.SourceProperty, ImageSource.FromFile("drag_indicator_active")));
                titleLayout.Children.Add(iconImage);

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                titleLabel.VerticalOptions = LayoutOptions.Center;
                titleLabel.SetBinding(Label.FontSizeProperty, AncestorBinding("SideMenuItemFontSize"));
                titleLabel.SetBinding(Label.TextColorProperty, AncestorBinding("MenuItemTextColor"));
                titleLayout.Children.Add(titleLabel);
                rowGrid.Children.Add(titleLayout);

                var visibilityLayout = new HorizontalStackLayout();
                // Placing this layout in column 1 puts the visibility toggle in the narrow 0.2
                // column.
                Grid.SetColumn(visibilityLayout, 1);
                visibilityLayout.HorizontalOptions = LayoutOptions.End;
                visibilityLayout.VerticalOptions = LayoutOptions.FillAndExpand;

                var visibilityFrame = new Frame();
                // The chain here is shorter than the icon's, with the frame first, so the style
                // search starts at the frame.
                object[] styleParents = PrependParents(parentValues, visibilityFrame, visibilityLayout, rowGrid, itemLayout);
                var styleScopes = new NameScope[] { itemScope, itemScope, itemScope, itemScope, itemScope, _scope111, _scope0 };
                // The lookup result is cast to Style, so the key must name a Style resource.
                visibilityFrame.Style = (Style)ProvideStaticResource("NavBarIconFrame", styleParents, VisualElement.StyleProperty, styleScopes, 232, 25);
                visibilityFrame.HorizontalOptions = LayoutOptions.End;

                var visibilityTap = new TapGestureRecognizer();
                visibilityTap.SetBinding(TapGestureRecognizer.CommandProperty, AncestorBinding("HideOrShowManageableApp"));
                // Tapping the frame sends the item to HideOrShowManageableApp.
                visibilityTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                visibilityFrame.GestureRecognizers.Add(visibilityTap);
                // Either trigger hides the toggle, so it shows only for a draggable item that is
                // not currently being dragged.
                visibilityFrame.Triggers.Add(CreateDataTrigger(typeof(Frame), "IsBeingDragged", "True", VisualElement.IsVisibleProperty, false));
                visibilityFrame.Triggers.Add(CreateDataTrigger(typeof(Frame), "CanBeDragged", "False", VisualElement.IsVisibleProperty, false));

                var visibilityImage = new Image();
                // The eye-style icon comes from the item's own ItemVisibilityIconSource, not from
                // the view model.
                visibilityImage.SetBinding(Image.SourceProperty, new Binding("ItemVisibilityIconSource"));
                visibilityImage.SetBinding(VisualElement.HeightRequestProperty, AncestorBinding("SideMenuIconSize"));
                visibilityImage.SetBinding(VisualElement.WidthRequestProperty, AncestorBinding("SideMenuIconSize"));
                visibilityImage.HorizontalOptions = LayoutOptions.Center;
                visibilityImage.VerticalOptions = LayoutOptions.Center;
                visibilityFrame.Content = visibilityImage;

                visibilityLayout.Children.Add(visibilityFrame);
                rowGrid.Children.Add(visibilityLayout);
                itemLayout.Children.Add(rowGrid);
                return itemLayout;
            }

            /// <summary>
            /// Builds a binding whose source is the nearest ancestor of type MainLayoutViewModel.
            /// Row elements can then reach view-model properties and commands even though their
            /// binding context is the item.
            /// </summary>
            private static Binding AncestorBinding(string path)
            {
                var ancestorSource = new RelativeSourceExtension { AncestorType = typeof(MainLayoutViewModel) };
                return new Binding(path, source: ((IMarkupExtension<RelativeBindingSource>)ancestorSource).ProvideValue(null));
            }

            /// <summary>
            /// Builds a trigger that applies a single setter while the binding on the item path
            /// equals the value. The setter value is used as given: a color binding, an ImageSource
            /// or a boolean.
            /// </summary>
            private static DataTrigger CreateDataTrigger(Type targetType, string path, string value, BindableProperty property, object setterValue)
            {
                var trigger = new DataTrigger(targetType);
                trigger.Binding = new Binding(path);
                trigger.Value = value;
                trigger.Setters.Add(new Setter { Property = property, Value = setterValue });
                return trigger;
            }

            /// <summary>
            /// Example: with two parents and four elements, the result has six entries, with the
            /// elements at 0 to 3 in the order given and the parents at 4 and 5. A null parents
            /// array throws on its Length.
            /// </summary>
            private static object[] PrependParents(object[] parents, params object[] elements)
            {
                var combined = new object[parents.Length + elements.Length];
                Array.Copy(elements, 0, combined, 0, elements.Length);
                Array.Copy(parents, 0, combined, elements.Length, parents.Length);
                return combined;
            }

            /// <summary>
            /// Resolves a StaticResourceExtension by key through a service provider built by hand.
            /// The same SimpleValueTargetProvider serves as both the value target and the reference
            /// provider, so both see the same parents and scopes.
            /// </summary>
            private static object ProvideStaticResource(string key, object[] parents, object targetProperty, NameScope[] scopes, int lineNumber, int linePosition)
            {
                var resourceExtension = new StaticResourceExtension { Key = key };
                var serviceProvider = new XamlServiceProvider();
                var valueTarget = new SimpleValueTargetProvider(parents, targetProperty, scopes, false);
                serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
                serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
                var namespaceResolver = new XmlNamespaceResolver();
                // These prefixes let type names in the resource resolve against the MAUI, XAML,
                // ViewModels and Converters namespaces.
                namespaceResolver.Add("", "http://schemas.microsoft.com/dotnet/2021/maui");
                namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                namespaceResolver.Add("ViewModels", "clr-namespace:DALVINOR.Inbox.Mobile.UI.ViewModels");
                namespaceResolver.Add("Converters", "clr-namespace:DALVINOR.Inbox.Mobile.UI.Converters");
                // Types are resolved against the assembly that contains bz.
                serviceProvider.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(namespaceResolver, typeof(bz).Assembly));
                // The position pair is given to the lookup as line info, so a failure can name a
                // location.
                serviceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(lineNumber, linePosition)));
                return ((IMarkupExtension)resourceExtension).ProvideValue(serviceProvider);
            }
        }
    }
}
