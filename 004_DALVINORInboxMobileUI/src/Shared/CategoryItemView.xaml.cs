/*
 * Shows one notification category as a row and wires its tap actions through bindable properties.
 * Setting Category copies the arrow image and name into the controls, then binds the other visuals
 * to that category object: sound icon and name, colors, font, opacity, arrow rotation and the
 * important marker. Each of the three command properties, when set, attaches a new tap recognizer
 * to one element: the settings image, the arrow or the apply-sound area. That recognizer's
 * parameter is the name label's text at that moment, so Category must be assigned before the
 * commands for taps to carry the category name.
 */
using System.Windows.Input;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Shared;

public partial class CategoryItemView : ContentView
{
    /// <summary>
    /// The category for this item
    /// </summary>
    public static readonly BindableProperty CategoryProperty = BindableProperty.Create("Category",
            typeof(NotificationCategory),
            typeof(CategoryItemView),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                CategoryItemView ctrl = (CategoryItemView)bindable;
                // ArrowImageSource and Name are copied once rather than bound, so later changes to
                // them on the same category object do not reach the view until a new Category
                // value is set.
                ctrl.imgArrow.Source = (newValue as NotificationCategory).ArrowImageSource;
                ctrl.lblName.Text = (newValue as NotificationCategory).Name;
                // These bindings take the category itself as source, so they follow property
                // changes the category reports. Each SetBinding call replaces the binding left on
                // that property by the previous Category value.
                ctrl.imgSound.SetBinding(Image.SourceProperty, new Binding(nameof(NotificationCategory.SoundIcon), source: newValue as NotificationCategory));
                ctrl.lblSoundName.SetBinding(Label.TextProperty, new Binding(nameof(NotificationCategory.SoundName), source: newValue as NotificationCategory));
                ctrl.lblName.SetBinding(Label.TextColorProperty, new Binding(nameof(NotificationCategory.TitleColor), source: newValue as NotificationCategory));
                ctrl.lblName.SetBinding(Label.FontAttributesProperty, new Binding(nameof(NotificationCategory.NameFontAttributes), source: newValue as NotificationCategory));
                // The sound label reuses TitleColor, so it always changes color together with the
                // name label.
                ctrl.lblSoundName.SetBinding(Label.TextColorProperty, new Binding(nameof(NotificationCategory.TitleColor), source: newValue as NotificationCategory));
                ctrl.lblSoundName.SetBinding(Label.OpacityProperty, new Binding(nameof(NotificationCategory.SoundNameOpacity), source: newValue as NotificationCategory));
                ctrl.imgArrow.SetBinding(VisualElement.RotationProperty, new Binding(nameof(NotificationCategory.ArrowRotation), source: newValue as NotificationCategory));
                ctrl.imgImportant.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(NotificationCategory.IsImportant), source: newValue as NotificationCategory));
            });
    /// <summary>
    /// Plain wrapper over CategoryProperty; assigning it runs the callback above.
    /// </summary>
    public NotificationCategory Category
    {
        get { return (NotificationCategory)GetValue(CategoryProperty); }
        set { SetValue(CategoryProperty, value); }
    }
    /// <summary>
    /// Toggle checkbox command to execute
    /// </summary>
    public static readonly BindableProperty CheckboxTapCommandProperty = BindableProperty.Create("CheckboxTapCommand",
            typeof(ICommand),
            typeof(CategoryItemView),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                CategoryItemView ctrl = (CategoryItemView)bindable;
                // A fresh recognizer is added on each assignment, and none are removed here.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Command = newValue as ICommand;
                // The parameter is the name text read now, not bound, so it keeps whatever lblName
                // held when the command was set.
                tapGestureRecognizer.CommandParameter = (object)ctrl.lblName.Text;
                ctrl.imgSettings.GestureRecognizers.Add(tapGestureRecognizer);
            });
    public ICommand CheckboxTapCommand
    {
        get { return (ICommand)GetValue(CheckboxTapCommandProperty); }
        set { SetValue(CheckboxTapCommandProperty, value); }
    }
    /// <summary>
    /// Toggle subcategories command to execute
    /// </summary>
    public static readonly BindableProperty ToggleSubCategoriesCommandProperty = BindableProperty.Create("ToggleSubCategoriesCommand",
            typeof(ICommand),
            typeof(CategoryItemView),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                CategoryItemView ctrl = (CategoryItemView)bindable;
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Command = newValue as ICommand;
                tapGestureRecognizer.CommandParameter = (object)ctrl.lblName.Text;
                // A tap on the arrow passes the same name parameter as a tap on the settings
                // image.
                ctrl.imgArrow.GestureRecognizers.Add(tapGestureRecognizer);
            });
    public ICommand ToggleSubCategoriesCommand
    {
        get { return (ICommand)GetValue(ToggleSubCategoriesCommandProperty); }
        set { SetValue(ToggleSubCategoriesCommandProperty, value); }
    }

    /// <summary>
    /// Follows the same pattern as the other two commands, but attaches to the grApplySound
    /// element.
    /// </summary>
    public static readonly BindableProperty ApplySoundTapCommandProperty = BindableProperty.Create("ApplySoundTapCommand",
        typeof(ICommand), typeof(CategoryItemView), null, BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
         {
             CategoryItemView ctrl = (CategoryItemView)bindable;
             TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
             tapGestureRecognizer.Command = newValue as ICommand;
             tapGestureRecognizer.CommandParameter = (object)ctrl.lblName.Text;
             ctrl.grApplySound.GestureRecognizers.Add(tapGestureRecognizer);
         });
    public ICommand ApplySoundTapCommand
    {
        get { return (ICommand)GetValue(ApplySoundTapCommandProperty); }
        set { SetValue(ApplySoundTapCommandProperty, value); }
    }

    public CategoryItemView()
    {
        // Creates the named elements that every property callback writes to, so it must run before
        // any of these properties is set.
        InitializeComponent();
    }
}
