/*
 * Navigation bar built on a MAUI Grid whose tap handlers open the side menu and two popups. A menu
 * tap runs the side-menu command of a MainLayoutViewModel binding context, then awaits the
 * bindable OnMenuButtonClicked callback. The two popup handlers go through PopupService, which the
 * owner assigns.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

public partial class MainNavigationBar : Grid, IControl
{
    /// <summary>
    /// Bindable, so the parent can set the menu callback from XAML or a binding.
    /// </summary>
    public static readonly BindableProperty OnMenuButtonClickedProperty = BindableProperty.Create(
              nameof(OnMenuButtonClicked),
              typeof(Microsoft.AspNetCore.Components.EventCallback),
              typeof(MainNavigationBar), default(Microsoft.AspNetCore.Components.EventCallback)
        );

    public MainNavigationBar()
    {
        this.InitializeComponent();
    }

    public Microsoft.AspNetCore.Components.EventCallback OnMenuButtonClicked
    {
        get => (Microsoft.AspNetCore.Components.EventCallback)this.GetValue(OnMenuButtonClickedProperty);
        set => this.SetValue(OnMenuButtonClickedProperty, value);
    }

    /// <summary>
    /// When left null, both popup handlers do nothing.
    /// </summary>
    public INativePopupService? PopupService { get; set; }

    private async void ImgBtnMenu_Clicked(object sender, EventArgs e)
    {
        (this.BindingContext as MainLayoutViewModel)?.OpenSideMenuCommand.Execute(null);
        await this.OnMenuButtonClicked.InvokeAsync();

    }

    private async void OpenStatusDetailsInfoAsync(object sender, EventArgs e)
    {
        if (this.PopupService is not null)
        {
            // Status info stays closed while the service reports FeedbackPage as the current page.
            if (this.PopupService.CurrentPage != "FeedbackPage")
            {
                await this.PopupService.ShowAppStatusInfo();
            }
        }
    }

    private async void OpenMyDomicileRepPopupAsync(object sender, EventArgs e)
    {
        if (this.PopupService is not null)
        {
            await this.PopupService.ShowMyDomicileRep();
        }
    }
}
