/*
 * Displays a tappable navigation icon in a MAUI view and broadcasts navigation requests without
 * holding a reference to whoever performs the navigation. Setting IconSource writes straight into
 * the imgIcon element through its change callback. A tap reads NavigationRoute and CurrentPageName
 * at that moment and packs them into a NavigationRouteMessage sent on the default
 * WeakReferenceMessenger, so any registered recipient decides what to do with it.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using System;

namespace DALVINOR.Inbox.Mobile.UI.Controls;

public partial class NavBarIconView : Microsoft.Maui.Controls.ContentView
{
    [Inject]
    private INativePopupService PopupService { get; set; } = null!;

    /// <summary>
    /// The change callback copies the new string into imgIcon.Source, so a XAML value or a binding
    /// update shows the new image at once without a separate refresh.
    /// </summary>
    public static readonly Microsoft.Maui.Controls.BindableProperty IconSourceProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(IconSource),
            typeof(string),
            typeof(NavBarIconView),
            default(string),
            Microsoft.Maui.Controls.BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as NavBarIconView).imgIcon.Source = newValue as string);

    public string IconSource
    {
        get => (string)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    /// <summary>
    /// In this class the value is read only by the tap handler, where it becomes the Title of the
    /// outgoing message.
    /// </summary>
    public static readonly Microsoft.Maui.Controls.BindableProperty CurrentPageNameProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(CurrentPageName),
            typeof(string),
            typeof(NavBarIconView),
            default(string),
            Microsoft.Maui.Controls.BindingMode.TwoWay);

    public string CurrentPageName
    {
        get => (string)GetValue(CurrentPageNameProperty);
        set => SetValue(CurrentPageNameProperty, value);
    }

    /// <summary>
    /// A null or empty route makes a tap do nothing.
    /// </summary>
    public static readonly Microsoft.Maui.Controls.BindableProperty NavigationRouteProperty =
        Microsoft.Maui.Controls.BindableProperty.Create(
            nameof(NavigationRoute),
            typeof(string),
            typeof(NavBarIconView),
            default(string),
            Microsoft.Maui.Controls.BindingMode.TwoWay);

    public string NavigationRoute
    {
        get => (string)GetValue(NavigationRouteProperty);
        set => SetValue(NavigationRouteProperty, value);
    }

    public NavBarIconView()
    {
        // Builds the XAML tree, including imgIcon, which the IconSource callback writes to.
        InitializeComponent();
    }

    private void imgIcon_Clicked(object sender, System.EventArgs e)
    {
        // Guards against sending a message with no destination, for example while the route
        // binding has not been set yet.
        if (!string.IsNullOrEmpty(NavigationRoute))
        {
            // The send is fire-and-forget: no reply is read, and if nothing is registered for
            // NavigationRouteMessage the tap has no visible effect.
            WeakReferenceMessenger.Default.Send(new NavigationRouteMessage(new NavMenuItemDetails()
            {
                Route = NavigationRoute,
                Title = CurrentPageName,
            }));
        }
    }
}
