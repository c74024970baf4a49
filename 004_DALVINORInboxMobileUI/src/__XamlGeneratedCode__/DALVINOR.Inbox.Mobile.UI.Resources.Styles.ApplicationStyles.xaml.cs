/*
 * Builds the visual tree for one side-menu row: a horizontal row holding a title label and a
 * tappable chevron, with the whole row accepting drops. Item-level values (Title,
 * IsGroupTogglerVisible, ShevronRotation) come from the row's own binding context. Colors, sizes
 * and commands come from the nearest ancestor whose binding context is a MainLayoutViewModel. The
 * finished StackLayout is returned as the row's root.
 */
namespace __XamlGeneratedCode__ {
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using DALVINOR.Inbox.Mobile.UI.ViewModels;

    public partial class __TypeBBDB23DF3ED8695D : ResourceDictionary {
        private sealed partial class bw {
            /// <summary>
            /// Each call creates new controls and bindings, so rows never share view objects.
            /// </summary>
            internal object LoadDataTemplate() {
                // One source is reused by every layout-level binding. It walks up the visual tree
                // to the first ancestor whose BindingContext is a MainLayoutViewModel, so those
                // bindings resolve nothing until the row is attached under such an ancestor.
                var layoutSource = new RelativeBindingSource (RelativeBindingSourceMode.FindAncestorBindingContext, typeof (MainLayoutViewModel));

                var stackLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                stackLayout.SetBinding (VisualElement.BackgroundColorProperty, new Binding ("ManagebleItemBackground", source: layoutSource));

                var dropGesture = new DropGestureRecognizer { AllowDrop = true };
                dropGesture.SetBinding (DropGestureRecognizer.DragLeaveCommandProperty, new Binding ("ItemDragLeave", source: layoutSource));
                // The "." path passes the row's own item as the parameter, so the shared view
                // model command can tell which row a drag left, passed over or dropped on.
                dropGesture.SetBinding (DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding ("."));
                dropGesture.SetBinding (DropGestureRecognizer.DragOverCommandProperty, new Binding ("ItemDraggedOver", source: layoutSource));
                dropGesture.SetBinding (DropGestureRecognizer.DragOverCommandParameterProperty, new Binding ("."));
                dropGesture.SetBinding (DropGestureRecognizer.DropCommandProperty, new Binding ("ItemDropped", source: layoutSource));
                dropGesture.SetBinding (DropGestureRecognizer.DropCommandParameterProperty, new Binding ("."));
                stackLayout.GestureRecognizers.Add (dropGesture);

                // The 24 left and top and the 12 bottom spacing set the title's inset within the
                // row.
                var titleLabel = new Label { Margin = new Thickness (24, 24, 0, 12) };
                titleLabel.SetBinding (Label.TextProperty, new Binding ("Title"));
                titleLabel.SetBinding (Label.TextColorProperty, new Binding ("MenuItemsTitleColor", source: layoutSource));
                titleLabel.SetBinding (Label.FontSizeProperty, new Binding ("SideMenuItemFontSize", source: layoutSource));
                stackLayout.Children.Add (titleLabel);

                var chevronFrame = new Frame ();
                // The style is taken by resource key as a dynamic resource, so it updates if that
                // resource is replaced.
                chevronFrame.SetDynamicResource (VisualElement.StyleProperty, "SideMenuShevronFrame");
                chevronFrame.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsGroupTogglerVisible"));

                var tapGesture = new TapGestureRecognizer ();
                tapGesture.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("ManageableAppGroupToggled", source: layoutSource));
                tapGesture.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                chevronFrame.GestureRecognizers.Add (tapGesture);

                // This trigger hides the chevron for a row whose Title is exactly "APPS".
                var appsTrigger = new DataTrigger (typeof (Frame)) {
                    Binding = new Binding ("Title"),
                    Value = "APPS"
                };
                appsTrigger.Setters.Add (new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                chevronFrame.Triggers.Add (appsTrigger);

                var chevronImage = new Image {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness (0, 0, -4, 0)
                };
                // Height and width below are bound to the same size, keeping the icon square.
                chevronImage.SetBinding (Image.SourceProperty, new Binding ("ShevronRightIconSource", source: layoutSource));
                chevronImage.SetBinding (VisualElement.RotationProperty, new Binding ("ShevronRotation"));
                chevronImage.SetBinding (VisualElement.HeightRequestProperty, new Binding ("SideMenuIconSize", source: layoutSource));
                chevronImage.SetBinding (VisualElement.WidthRequestProperty, new Binding ("SideMenuIconSize", source: layoutSource));

                // The image sits inside the frame, so the tap recognizer on the frame also covers
                // the icon.
                chevronFrame.Content = chevronImage;
                stackLayout.Children.Add (chevronFrame);
                return stackLayout;
            }
        }
    }
}
