/*
 * Builds and toggles the flyout side menu of the websites page. The sidebar button handler first
 * asks WebViewHelpers whether offline navigation blocks the current page. If it does not, the
 * handler animates the view model's website border and toggles the flyout. RenderMenuList builds a
 * new stack of tappable rows from the view model's menu items. Each row's tap either closes the
 * flyout, when its route is already showing, or animates and dispatches the view model's
 * navigation command on the main thread. The finished stack then replaces the sidebar's menu
 * contents.
 */
using DALVINOR.Inbox.Mobile.Core.Extentions;
using DALVINOR.Inbox.Mobile.Core.Models.System;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Dealers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Windows;
using DALVINOR.Inbox.Mobile.UI.Models.Maui;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.Papyrus.UIManagement;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.UI.Extensions;
using CommunityToolkit.Maui.Views;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;
using System.Linq;
using System.Threading.Tasks;
using static DALVINOR.Inbox.Mobile.UI.Helpers.WebViewHelpers;
using MauiConstants = DALVINOR.Inbox.Mobile.UI.Constants.MauiConstants;
using MauiVisual = Microsoft.Maui.Controls.Shapes;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public partial class WebsitesPage : FlyoutPage
    {
        /// <summary>
        /// Must be assigned before the sidebar button is tapped or RenderMenuList runs, because
        /// both dereference it directly.
        /// </summary>
        public MainLayoutViewModel _viewModel { get; set; }

        private async void OpenSideBarButton_Clicked(object sender, TappedEventArgs e)
        {
            // The page name label's Content is cast to string. When the helper reports navigation
            // disabled, the handler returns before any animation or flyout change.
            if (WebViewHelpers.IsOffLineNavigationDisabled(
                    (string)this.ChevronsPageName.Content,
                    NavigationRoutesConstants.WebsitesPageRoute,
                    _viewModel.IsInternetAvailable,
                    _pagesFactory))
            {
                return;
            }

            await _viewModel.WebsiteBorder.AnimateAsync(0.1f, null);
            // Toggles the flyout only while this page is the app's current page; otherwise it
            // forces the flyout closed so a background instance never opens it.
            if (MauiUtilitiesDealer.MauiApp.CurrentPage == this)
                IsPresented = !IsPresented;
            else
                this.IsPresented = false;
        }

        public async void RenderMenuList()
        {
            ListSideNavMenuContent(null, this, ScreenOption.MenuPane, false, false);

            var menuItemsList = new StackLayout() { Spacing = 0.2 };

            System.Diagnostics.Debug.WriteLine($"RenderMenuList: PrimaryMenuItems count={_viewModel?.PrimaryMenuItems.Length ?? 0}, SecondaryMenuItems count={_viewModel?.SecondaryMenuItems.Length ?? 0}");
            
            // Returns before anything is cleared, so a null or empty list leaves whatever the
            // sidebar already shows.
            if (_viewModel.MenuItems is null || _viewModel.MenuItems.Length == 0)
            {
                System.Diagnostics.Debug.WriteLine("RenderMenuList: no primary menu items – page will show empty sidebar. Skipping.");
                return;
            }

            foreach (var item in _viewModel.MenuItems)
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The lambda captures the loop's item, and foreach gives each iteration its own
                // variable, so every row acts on its own item.
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    // A substring match counts as "already here" unless the current page name is
                    // "Sentinel Admin", where only exact equality does. For example, with
                    // _routeUrl "/sites/mail" and a route of "mail", the flyout just closes and no
                    // navigation happens.
                    if ((_routeUrl.Contains(item.Route) && _viewModel.CurrentPageName != "Sentinel Admin") || _routeUrl == item.Route)
                    {
                        IsPresented = false;
                        return;
                    }

                    var tappedView = s as ContentView;
                    // The tap animation plays only when offline navigation is allowed; the
                    // navigation command below is executed in either case.
                    if (!WebViewHelpers.IsOffLineNavigationDisabled(item.Title, item.Route, _viewModel.IsInternetAvailable, _pagesFactory))
                    {
                        await SystemUtilities.AnimateAsync(tappedView);
                    }

                    // Task.Run only queues the command onto the main thread, so the await finishes
                    // once it is queued, not when navigation completes.
                    await Task.Run(() => Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => _viewModel.NavigateToMenuItem.Execute(item)));
                };

                StackLayout sLayout;
                // Primary rows align to the start and size their label with SideMenuItemFontSize.
                // Secondary rows fill the width, pad 5 on the left, right and bottom, and size
                // their label with SideMenuIconSize.
                if (item.IsPrimaryMenuItem)
                {                   
                    sLayout = new StackLayout()
                    {
                        Spacing = 0.1,
                        Padding = 0,
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Start,
                        Children =
                        {
                            new Image()
                            {
                                // The icon is loaded by file name from item.Icon into a square
                                // whose sides are both SideMenuIconSize.
                                Source = new FileImageSource()
                                {
                                    File = item.Icon
                                },
                                HeightRequest = _viewModel.SideMenuIconSize,
                                WidthRequest = _viewModel.SideMenuIconSize,
                                VerticalOptions = LayoutOptions.Start,
                                Margin = new Thickness(0, 0, 0, 0)
                            },

                            new Label()
                            {
                                FontSize = _viewModel.SideMenuItemFontSize,
                                Text = item.Title,
                                TextColor = MauiConstants.MenuiConstants.AccentColor,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Start,
                                Margin = new Thickness(10, 10, 0, 10),
                            }
                        },
                        GestureRecognizers =
                        {
                            tapGestureRecognizer
                        }
                    };
                    // Rows are appended in the order of MenuItems, which sets their top-to-bottom
                    // order in the sidebar.
                    menuItemsList.Children.Add(sLayout);
                }
                else
                {
                    sLayout = new StackLayout()
                    {
                        Padding = new Thickness(5, 0, 5, 5),
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 0.5,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            new Image()
                            {
                                Source = new FileImageSource()
                                {
                                    File = item.Icon
                                },
                                HeightRequest = _viewModel.SideMenuIconSize,
                                WidthRequest = _viewModel.SideMenuIconSize,
                                VerticalOptions = LayoutOptions.Start,
                                Margin = new Thickness(0, 0, 0, 0),
                            },

                            new Label()
                            {
                                FontSize = _viewModel.SideMenuIconSize,
                                Text = item.Title,
                                TextColor = MauiConstants.MenuiConstants.AccentColor,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Fill,
                                Margin = new Thickness(10, 10, 0, 10)
                            }
                        },
                        GestureRecognizers =
                        {
                            tapGestureRecognizer
                        }
                    };
                    menuItemsList.Children.Add(sLayout);
                }
            }

            // The clear and the add are queued as separate main-thread posts that run in order, so
            // the old rows are removed before the new stack is added as a single child.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => SidebarPage.slMenuItems.Children.Clear());
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() => SidebarPage.slMenuItems.Children.Add(menuItemsList));
        }
    }	 
