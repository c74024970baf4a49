/*
 * Builds the page's visual tree in code: a flyout page with a sidebar menu as its flyout, and a
 * detail page whose single grid overlays a top navigation bar, a web view, a loading spinner, a
 * floating back/download/forward panel and a full-screen splash. Most sizes, colors and texts come
 * from bindings to the page's binding context.
 */
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.UI.Pages.Common;
using DALVINOR.Inbox.Mobile.UI.Controls;
using Microsoft.Maui.Platform;
using DALVINOR.Inbox.Mobile.Papyrus;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;
using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.FlyoutPage;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WebView;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks
{
    public partial class WebsitesPage : FlyoutPage
    {
        private SidebarNavigationPage SidebarPage;
        private Grid GrMain;
        private Grid SlNavBar;
        private CustomizedWebsitesWebView WvWebApp;
        private ActivityIndicator AiLoader;
        private Frame ChevronsLayout;
        private ImageButton ChevronLeft;
        private ImageButton DownloadButton;
        private ImageButton ChevronRight;
        /// <summary>
        /// Splash overlay with ZIndex 10, so it covers the web view and the nav bar while it is
        /// visible.
        /// </summary>
        private StackLayout SlSplash;

        /// <summary>
        /// No row definitions are added to the main grid, so every child shares one cell and ZIndex
        /// decides the stacking: splash 10, loader 2, nav bar 1.
        /// </summary>
        private void InitializeComponent()
        {
            // Apply iOS Flyout shadow
            this.On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetApplyShadow(true);
            ((Page)this).On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetUseSafeArea(false);
            this.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;

            var stringTrimmed = new StringToTrimedStringConverter();
            this.Resources.Add("StringTrimmed", stringTrimmed);

            SidebarPage = new SidebarNavigationPage();
            this.Flyout = SidebarPage;

            var detailPage = new ContentPage();
            ((Page)detailPage).On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetUseSafeArea(false);

            GrMain = new Grid();
            this.GrMain.IgnoreSafeArea = true;

            SlNavBar = new Grid
            {
                IgnoreSafeArea = true,
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto))
            };
            SlNavBar.SetBinding(VisualElement.BackgroundColorProperty, "BrowserNavBarBackground");
            SlNavBar.SetBinding(VisualElement.HeightRequestProperty, "NavBarHeight");

            var menuButton = new ImageButton
            {
                Source = ImageSource.FromFile("apps"),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                Margin = new Thickness(16, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(menuButton, 0);
            menuButton.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            menuButton.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            menuButton.Clicked += ButtonMenuClicked;
            SlNavBar.Children.Add(menuButton);

            var titleLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["Primary"],
                Margin = new Thickness(8, 0),
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "CurrentPageName");
            titleLabel.SetBinding(Label.FontSizeProperty, "SideMenuItemFontSize");
            SlNavBar.Children.Add(titleLabel);

            var myDomicileRepButton = new ImageButton
            {
                Margin = new Thickness(16, 0, 12, 0),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(myDomicileRepButton, 2);
            myDomicileRepButton.SetDynamicResource(ImageButton.SourceProperty, "MyDomicileRepIconSource");
            myDomicileRepButton.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            myDomicileRepButton.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            myDomicileRepButton.Clicked += BtnOpenMyDomicileRep_Clicked;
            SlNavBar.Children.Add(myDomicileRepButton);

            var statusIndicatorButton = new ImageButton
            {
                Margin = new Thickness(16, 0, 12, 0),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(statusIndicatorButton, 3);
            statusIndicatorButton.SetBinding(ImageButton.SourceProperty, new Binding("MauiStatusIndicatorIconSource", converter: stringTrimmed));
            statusIndicatorButton.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            statusIndicatorButton.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            statusIndicatorButton.Clicked += BtnOpenIncidentDetails_Clicked;
            SlNavBar.Children.Add(statusIndicatorButton);

            var inboxIcon = new NavBarIconView
            {
                Margin = new Thickness(16, 0, 12, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(inboxIcon, 4);
            inboxIcon.SetBinding(NavBarIconView.IconSourceProperty, new Binding("InboxIconSource", converter: stringTrimmed));
            inboxIcon.SetBinding(NavBarIconView.CurrentPageNameProperty, "InboxPageName");
            inboxIcon.SetBinding(NavBarIconView.NavigationRouteProperty, "NavigationRouteInbox");
            SlNavBar.Children.Add(inboxIcon);

            var settingsIcon = new NavBarIconView
            {
                Margin = new Thickness(12, 0, 16, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(settingsIcon, 5);
            settingsIcon.SetValue(NavBarIconView.IconSourceProperty, "settings_light_icon");
            settingsIcon.SetBinding(NavBarIconView.CurrentPageNameProperty, "SettingsPageName");
            settingsIcon.SetBinding(NavBarIconView.NavigationRouteProperty, "NavigationRouteSettings");
            SlNavBar.Children.Add(settingsIcon);

            GrMain.Children.Add(SlNavBar);

            WvWebApp = new CustomizedWebsitesWebView();
            WvWebApp.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().EnableZoomControls(true);
            WvWebApp.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>().DisplayZoomControls(false);
            WvWebApp.SetBinding(VisualElement.BackgroundColorProperty, "BrowserSplashBackground");
            WvWebApp.Navigating += wvWebApp_Navigating;
            WvWebApp.Navigated += wvWebApp_Navigated;
            GrMain.Children.Add(WvWebApp);

            AiLoader = new ActivityIndicator
            {
                ZIndex = 2,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            AiLoader.SetBinding(ActivityIndicator.ColorProperty, "LoaderColor");
            AiLoader.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            GrMain.Children.Add(AiLoader);

            ChevronsLayout = new Frame
            {
                Margin = new Thickness(0, 0, 20, 32),
                HorizontalOptions = LayoutOptions.End,
                Style = (Style)Application.Current.Resources["BaseFrame"],
                CornerRadius = 4,
                BorderColor = Color.FromArgb("#403E3E3E"),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End
            };
            ChevronsLayout.SetBinding(VisualElement.BackgroundColorProperty, "ChevronsNavBarBackground");

            var chevronsStack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            ChevronLeft = new ImageButton
            {
                Source = ImageSource.FromFile("shevron_left"),
                Margin = new Thickness(8),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            ChevronLeft.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            ChevronLeft.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            ChevronLeft.Clicked += btnBack_Clicked;
            chevronsStack.Children.Add(ChevronLeft);

            DownloadButton = new ImageButton
            {
                Source = ImageSource.FromFile("download"),
                Margin = new Thickness(8),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            DownloadButton.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            DownloadButton.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            DownloadButton.Clicked += DownloadClicked;
            chevronsStack.Children.Add(DownloadButton);

            ChevronRight = new ImageButton
            {
                Source = ImageSource.FromFile("shevron_right"),
                Margin = new Thickness(8),
                Style = (Style)Application.Current.Resources["BaseImageButton"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            ChevronRight.SetBinding(VisualElement.HeightRequestProperty, "SideMenuIconSize");
            ChevronRight.SetBinding(VisualElement.WidthRequestProperty, "SideMenuIconSize");
            ChevronRight.Clicked += btnForward_Clicked;
            chevronsStack.Children.Add(ChevronRight);

            ChevronsLayout.Content = chevronsStack;
            GrMain.Children.Add(ChevronsLayout);

            SlSplash = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ZIndex = 10
            };
            SlSplash.IgnoreSafeArea = true;
            SlSplash.SetBinding(VisualElement.BackgroundColorProperty, "BrowserSplashBackground");

            var splashLoader = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = true
            };
            splashLoader.SetBinding(ActivityIndicator.ColorProperty, "LoaderColor");
            SlSplash.Children.Add(splashLoader);

            GrMain.Children.Add(SlSplash);

            detailPage.Content = GrMain;
            this.Detail = detailPage;
        }
    }
}
