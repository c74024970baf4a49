/*
 * Renders one entry of the side navigation menu in Blazor and styles it from the user's theme and
 * font-size settings held in MainLayoutViewModel. OnInitialized takes a first snapshot of those
 * settings and registers for StateHasChangedMessage so later setting changes refresh the snapshot
 * and re-render the item. A click is passed up to the parent's OnItemClicked callback as a
 * NavMenuItemDetails built from MenuItemDetail, unless the item is disabled. Dispose undoes the
 * messenger registration made in OnInitialized.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Services;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using System;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

public partial class NavSideMenuItem : ComponentBase, IDisposable
{
    [Inject]
    private MainLayoutViewModel ViewModel { get; set; } = null!;

    /// <summary>
    /// Cached copy of the theme flag, refreshed only at initialisation and on each
    /// StateHasChangedMessage, so the computed class and image properties do not read the view
    /// model on every render.
    /// </summary>
    private bool _isDarkTheme;
    private bool _disposed;

    private string TextColor => _isDarkTheme ? "menu-item-dark" : "menu-item-light";
    private string ShevronSource => _isDarkTheme ? "/images/mainnavmenu/shevron_right_dark.svg" : "/images/mainnavmenu/shevron_right.svg";

    [Parameter]
    public EventCallback<NavMenuItemDetails> OnItemClicked { get; set; }

    [Parameter]
    public NavMenuItemData? MenuItemDetail { get; set; }

    [Parameter]
    public bool IsDisabled { get; set; }

    [Parameter]
    public string? BadgeIcon { get; set; }

    /// <summary>
    /// Reads the settings before the first render so the initial markup already uses the right
    /// theme and icon size.
    /// </summary>
    protected override void OnInitialized()
    {
        _isDarkTheme = ViewModel.UserApplicationConfiguration.IsDark;
        _applicationFontSizes = ViewModel.UserApplicationConfiguration.FontSize;

        // The message can arrive from any thread, so the re-render goes through InvokeAsync. This
        // component is the recipient, and the registration lasts until Dispose removes it.
        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (_, m) =>
        {
            _isDarkTheme = ViewModel.UserApplicationConfiguration.IsDark;
            _applicationFontSizes = ViewModel.UserApplicationConfiguration.FontSize;

            InitializeCssClasses();
            await InvokeAsync(StateHasChanged);
        });

    }

    private async void OnMenuItemClicked()
    {
        // Disabled items ignore the click, so the parent callback never fires for them.
        if (IsDisabled)
        {
            return;
        }

        // MenuItemDetail is assumed to be set by now. Items from this menu always ask for a Blazor
        // page on back navigation.
        await OnItemClicked.InvokeAsync(new NavMenuItemDetails()
        {
            Title = MenuItemDetail!.Title,
            Route = MenuItemDetail.Route,
            NavigateToBlazorPageOnBackClick = true
        });
    }

    /// <summary>
    /// Builds a space-separated class list: a selection class chosen by theme, plus markers for the
    /// FAQ route and the Feedback title. Example: dark theme, selected, route "/faq" gives
    /// "selected-dark faq-menu-item"; light theme, unselected, title "Feedback" gives "
    /// feedback-menu-item".
    /// </summary>
    private string InitializeCssClasses()
    {
        var classes = _isDarkTheme ? (MenuItemDetail!.IsSelected ? "selected-dark" : "")
            : MenuItemDetail!.IsSelected ? "selected" : "";

        if (MenuItemDetail!.Route == "/faq")
        {
            classes += " faq-menu-item";
        }

        if (MenuItemDetail!.Title == "Feedback")
        {
            classes += " feedback-menu-item";
        }

        return classes;
    }

    private ApplicationFontSizes _applicationFontSizes;
    /// <summary>
    /// Any font-size value other than the three named ones falls back to icon-medium, the same
    /// class as Medium.
    /// </summary>
    private string MenuIconSizeCssClass => _applicationFontSizes switch
    {
        ApplicationFontSizes.Small => $"icon-small",
        ApplicationFontSizes.Medium => $"icon-medium",
        ApplicationFontSizes.Large => $"icon-large",
        _ => $"icon-medium"
    };

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// _disposed makes repeated Dispose calls do nothing, and the messenger is only touched when
    /// disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
            }

            _disposed = true;
        }
    }
}
