/*
 * Exposes a bindable SectionTitle and copies each new value straight into the lblTitle label, so
 * the label follows whatever the binding supplies.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;

public partial class MenuSectionTitleView
{
    /// <summary>
    /// The default is null, and the callback runs only when the value changes, so the label keeps
    /// its XAML text until a different title is set.
    /// </summary>
    public static readonly BindableProperty SectionTitleProperty =
        BindableProperty.Create(nameof(SectionTitle), typeof(string), typeof(MenuSectionTitleView), null,
            propertyChanged: (bindable, _, newValue) =>
            {
                if (bindable is MenuSectionTitleView control)
                    control.lblTitle.Text = newValue as string;
            });

    public string SectionTitle
    {
        get => (string)GetValue(SectionTitleProperty);
        set => SetValue(SectionTitleProperty, value);
    }

    public MenuSectionTitleView()
    {
        InitializeComponent();
    }
}
