/*
 * Shows the document list inside a navigation stack whose bar and status bar colors follow the
 * configured theme. While the page is visible it listens on the shared messenger: navigation
 * messages push or pop pages, and back-button messages go to the current page's view model. If
 * that model does not handle the press, a dashboard route message is sent instead.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Views;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.Papyrus;

public partial class PapyrusMainPage : NavigationPage, IRecipient<MAUIPageBackButtonPressedMessage>
{
    public PapyrusMainPage(DocumentsListViewModel documentsListViewModel) : base(new DocumentsListPage(documentsListViewModel))
    {
        var appTheme = UserConfig.Default.Theme;

        //change the nav bar
        var barColor = Color.FromArgb("#0D3C61");
        // Auto follows the system theme: Auto with a dark system gives the grey bar, and Auto with
        // a light system keeps the blue default.
        if (appTheme == ApplicationTheme.Dark
            || (appTheme == ApplicationTheme.Auto && Application.Current.RequestedTheme == AppTheme.Dark))
        {
            barColor = Color.FromArgb("#3E3E3E");
        }
        BarBackgroundColor = barColor;
        // The status bar takes the same color, so both bars match.
        Behaviors.Add(new StatusBarBehavior
        {
            StatusBarColor = barColor
        });

        InitializeComponent();
    }

    private void OnNavigationRequested(object recipient, PapyrusNavigationMessage message)
    {
        if (message.NavigateBack)
        {
            Navigation.PopAsync();
        }
        else
        {
            Navigation.PushAsync(message.NewPage);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Register<PapyrusNavigationMessage>(this, OnNavigationRequested);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<PapyrusNavigationMessage>(this);
    }

    public void Receive(MAUIPageBackButtonPressedMessage message)
    {
        // A back press does nothing when the current page's binding context lacks this interface.
        if (CurrentPage.BindingContext is IOverrideNavigationBack overrideNavigationBack)
        {
            
            // True means the view model consumed the press.
            bool isHandled = overrideNavigationBack.NavigateBackRequest();
            if (!isHandled)
            {
                WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails
                {
                    Route = "/dashboard",
                    Title = "Dashboard"
                }));
            }
        }
    }
}
