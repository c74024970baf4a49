/*
 * Displays one notification subcategory as a cell. Setting SubCategory binds the cell's icons,
 * labels, colours and fonts to that item, and copies its Name and Id into labels once. Each of the
 * two command properties attaches a tap recognizer: one to the sound area and one to the settings
 * image. Both pass the Id label's text as the tap parameter. That text is read when the command is
 * set, so SubCategory must be assigned first for taps to carry the item's Id.
 */
using DALVINOR.Inbox.Mobile.UI.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System.Windows.Input;
using DALVINOR.Inbox.Mobile.Core.Services;
using NotificationSubCategory = DALVINOR.Inbox.Mobile.UI.Models.NotificationSubCategory;

namespace DALVINOR.Inbox.Mobile.UI.Shared;

public partial class SubCategoryCellView : ContentView
{
    /// <summary>
    /// The name string must match the SubCategory wrapper below so that XAML bindings and SetValue
    /// refer to the same property.
    /// </summary>
    public static readonly BindableProperty SubCategoryProperty = BindableProperty.Create(
                                propertyName: "SubCategory",
                                returnType: typeof(NotificationSubCategory),
                                declaringType: typeof(SubCategoryCellView),
                                defaultValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var ctrl = (SubCategoryCellView)bindable;
                                    // Each binding uses the new item as its explicit source, so it
                                    // follows that item's property changes regardless of the
                                    // view's BindingContext.
                                    ctrl.imgSound.SetBinding(Image.SourceProperty, new Binding("SoundIcon", source: newValue as NotificationSubCategory));
                                    ctrl.lblSoundName.SetBinding(Label.TextProperty, new Binding("DisplayName", source: newValue as NotificationSubCategory));
                                    ctrl.lblName.SetBinding(Label.TextColorProperty, new Binding("TitleColor", source: newValue as NotificationSubCategory));
                                    ctrl.lblSoundName.SetBinding(Label.OpacityProperty, new Binding("SoundNameOpacity", source: newValue as NotificationSubCategory));
                                    ctrl.imgImportant.SetBinding(Image.IsVisibleProperty, new Binding("IsImportant", source: newValue as NotificationSubCategory));
                                    ctrl.lblName.SetBinding(Label.FontAttributesProperty, new Binding("NameFontAttributes", source: newValue as NotificationSubCategory));
                                    ctrl.lblSoundName.SetBinding(Label.TextColorProperty, new Binding("TitleColor", source: newValue as NotificationSubCategory));
                                    // Name and Id are copied once rather than bound. The direct
                                    // cast throws on null or another type, whereas the as-casts
                                    // above just give a null source.
                                    ctrl.lblName.Text = ((NotificationSubCategory)(newValue)).Name;
                                    // lblId.Text is the value both tap recognizers later pass as
                                    // their command parameter.
                                    ctrl.lblId.Text = ((NotificationSubCategory)(newValue)).Id;
                                });

    public NotificationSubCategory SubCategory
    {
        get => (NotificationSubCategory)GetValue(SubCategoryProperty);
        set => SetValue(SubCategoryProperty, value);
    }

    public static readonly BindableProperty ApplySoundTapCommandProperty = BindableProperty.Create(
                                propertyName: nameof(ApplySoundTapCommand),
                                returnType: typeof(ICommand),
                                declaringType: typeof(SubCategoryCellView),
                                defaultValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var ctrl = (SubCategoryCellView)bindable;
                                    // A fresh recognizer is added each time the command changes,
                                    // and nothing here removes earlier ones from grApplySound.
                                    var recognizer = new TapGestureRecognizer();
                                    recognizer.Command = newValue as ICommand;
                                    // The parameter is captured now. If SubCategory is assigned
                                    // afterwards, it keeps the previous Id text, or null if none
                                    // was set yet.
                                    recognizer.CommandParameter = ctrl.lblId.Text;
                                    ctrl.grApplySound.GestureRecognizers.Add(recognizer);
                                });

    public ICommand ApplySoundTapCommand
    {
        get => (ICommand)GetValue(ApplySoundTapCommandProperty);
        set => SetValue(ApplySoundTapCommandProperty, value);
    }

    public static readonly BindableProperty SetupSubcategoryCommandProperty = BindableProperty.Create(
                                propertyName: nameof(SetupSubcategoryCommand),
                                returnType: typeof(ICommand),
                                declaringType: typeof(SubCategoryCellView),
                                defaultValue: null,
                                propertyChanged: (bindable, oldValue, newValue) =>
                                {
                                    var ctrl = (SubCategoryCellView)bindable;
                                    // This follows the same pattern as the sound tap, attached to
                                    // imgSettings instead.
                                    var recognizer = new TapGestureRecognizer();
                                    recognizer.Command = newValue as ICommand;
                                    recognizer.CommandParameter = ctrl.lblId.Text;
                                    ctrl.imgSettings.GestureRecognizers.Add(recognizer);
                                });

    public ICommand SetupSubcategoryCommand
    {
        get => (ICommand)GetValue(SetupSubcategoryCommandProperty);
        set => SetValue(SetupSubcategoryCommandProperty, value);
    }

    public SubCategoryCellView()
	{
        this.InitializeComponent();
        // With the view as its own context, XAML bindings without a source resolve against these
        // bindable properties.
        this.BindingContext = this; 
    }

}
