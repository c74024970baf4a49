using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ContactList;

public partial class ContactListPage : ContentPage
{
    private readonly ContactListViewModel _contactListViewModel;
    private readonly FlyoutPage _flyoutPage;

    public ContactListPage(IServiceProvider serviceProvider, FlyoutPage flyoutPage)
    {
        InitializeComponent();

        // 1. Resolve your ViewModels from the container
        var vm = serviceProvider.GetService<ContactListViewModel>();
        var mainLayoutVm = serviceProvider.GetService<MainLayoutViewModel>();

        _contactListViewModel = vm;
        _flyoutPage = flyoutPage;

        // 2. Bind your main page to the Inbox VM
        BindingContext = vm;

        // 3. Register the popup service
        // & initialize the MainNavigationBar
        var popupService = serviceProvider.GetService<INativePopupService>();
        if (popupService != null)
        {
            // Register this page as the current page so the popup can determine if it should be visible or not.
            popupService.CurrentPage = nameof(ContactListPage);

            // Pass the popup service on to the navigation bar.
            MainNavigationBar.PopupService = popupService;
        }

        // 4. Bind the Navigation Bar similarly
        MainNavigationBar.BindingContext = mainLayoutVm;
        MainNavigationBar.OnMenuButtonClicked = EventCallback.Factory.Create(this, MenuButtonClicked);

        // 5. Hide the last seperator in the hotlines. It's unnecessary
        var lastContainer = HotlineViews.Children.LastOrDefault();
        if (lastContainer == null)
        {
            // Hiding the separator is the last constructor step, so leaving early here skips
            // nothing else.
            return;
        }

        // Assumes the last hotline child is a layout; any other view type makes this cast throw.
        // Only its direct Line children are hidden, not lines nested deeper.
        foreach (var childView in (IList<IView>)lastContainer)
        {
            if (childView is Microsoft.Maui.Controls.Shapes.Line line)
            {
                line.IsVisible = false;
            }
        }
    }

    private void MenuButtonClicked() => _flyoutPage.IsPresented = !_flyoutPage.IsPresented;

    /// <summary>
    /// Runs on every appearance, so the list is prepared again each time the page is shown.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await _contactListViewModel.PrepareContactListAsync();
    }

    private void Expander_OnExpandedChanged(object sender, ExpandedChangedEventArgs e)
    {
        if (sender is null)
        {
            return;
        }

        // Only expanding scrolls; collapsing keeps the current position.
        if (!e.IsExpanded)
        {
            return;
        }

        var senderExpander = sender as Expander;

        // Brings the expanded section's top to the start of the view, animated.
        ScrollView.ScrollToAsync(senderExpander, ScrollToPosition.Start, true);
    }
}
