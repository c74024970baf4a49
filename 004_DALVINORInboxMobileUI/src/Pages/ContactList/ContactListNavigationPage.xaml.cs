/*
 * Wraps the contact list page in a navigation bar whose colour follows the user's theme setting.
 * While the page is visible, a back-button press is turned into a request to navigate to the
 * dashboard.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
public partial class ContactListNavigationPage : NavigationPage, IRecipient<MAUIPageBackButtonPressedMessage>
{
    public ContactListNavigationPage(IServiceProvider serviceProvider, FlyoutPage flyoutPage) :base( new ContactListPage(serviceProvider,flyoutPage))
    {
        ApplicationTheme theme = UserAppConfiguration.Default.Theme;
        Color backgroundColor = Color.FromArgb("#0D3C61");
        // With the Auto setting, the system's requested theme decides. The null-forgiving operator
        // assumes an application object already exists.
        if (theme == ApplicationTheme.Dark || (theme == ApplicationTheme.Auto && Application.Current!.RequestedTheme == AppTheme.Dark))
        {
            backgroundColor = Color.FromArgb("#3e3e3e");
        }

        this.BarBackgroundColor = backgroundColor;
        // The status bar is given the same colour as the bar, so the two blend.
        this.Behaviors.Add(new StatusBarBehavior { StatusBarColor = backgroundColor });
        InitializeComponent();
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Registering here and unregistering on disappearing means only the visible page handles
        // back presses.
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this);
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
    }

    public void Receive(MAUIPageBackButtonPressedMessage message)
    {
        // The back press becomes a route change to the dashboard rather than a pop of this page's
        // stack.
        WeakReferenceMessenger.Default.Send<NavigationRouteMessage>
            (new NavigationRouteMessage(new NavMenuItemDetails { Route = "/dashboard", Title = "Dashboard" }));
    }
}
