/*
 * Starts the Android application on the main thread, creates its window, and runs each test body
 * inside that same main-thread call against the app's own container. The first test opens pages,
 * Mopups pages and toolkit popups through the app's wrappers, then checks that every XAML-named
 * field was filled and that style templates build their rows. The second flips the device theme
 * and checks that the merged resources and an already open page's colours follow.
 */
using System.CodeDom.Compiler;
using System.Reflection;
using Android;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.ServiceMonitor;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups.AppStatusIndicator;
using DALVINOR.Inbox.Mobile.UI.DataTemplates;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.Pages.AppsManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
using DALVINOR.Inbox.Mobile.UI.Pages.Feedback;
using DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;
using DALVINOR.Inbox.Mobile.UI.Pages.MyDomicileRep;
using DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;
using DALVINOR.Inbox.Mobile.UI.Pages.RES;
using DALVINOR.Inbox.Mobile.UI.Pages.Settings;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.Resources.Themes;
using DALVINOR.Inbox.Mobile.UI.Selectors;
using DALVINOR.Inbox.Mobile.UI.Shared;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Services;

namespace DALVINOR.Inbox.Mobile.Tests.UI;

/// <summary>
/// The MAUI views, opened as the app opens them under the running App (MainApplication's
/// container and window, App.xaml's resources): their XAML loads, the resources they look up by
/// key resolve, and a theme switch recolours them.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class XamlViewsTests
{
    /// <summary>
    /// The whole test body runs inside the main-thread call, so view construction and navigation
    /// happen on the UI thread; the device from Install is passed on so a test can change the
    /// theme.
    /// </summary>
    private static async Task OnRunningAppAsync(Func<App, IServiceProvider, AndroidDevice, Task> test)
    {
        var device = AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            // The window is created before the test body, so the pages and popups opened through
            // the wrappers have one to appear in.
            application.Application.CreateWindow(new ActivationState(new MauiContext(application.Services)));
            await test((App)application.Application, application.Services, device);
        });
    }

    [Fact]
    public Task EveryViewLoadsUnderTheRunningApp() => OnRunningAppAsync(async (app, services, device) =>
    {
        // Resolves from the running app's provider, so the views get the same services the app
        // itself uses.
        T Get<T>() => services.GetRequiredService<T>();
        var layout = Get<MainLayoutViewModel>();
        var navigation = Get<IMainPageNavigationWrapper>();
        var popups = Get<IPopupWrapper>();
        var factory = Get<IWebsiteExternalLinksPagesFactory>();
        var logger = Get<ILogger>();
        var js = Get<IJsContextService>();
        // One header, one draggable app and one separator give AppsManagingPage exactly one row of
        // each kind, which the row count at the end expects.
        layout.ManageableAppItems.Add(new ManageableAppItemData { Title = "APPS", ItemType = SideMenuItemType.MenuSectionTitle, ItemDefaultGroup = 1 });
        layout.ManageableAppItems.Add(new ManageableAppItemData { Title = "Inbox", ItemType = SideMenuItemType.ManageableAppItem, CanBeDragged = true, IconSource = "drag_indicator" });
        layout.ManageableAppItems.Add(new ManageableAppItemData { ItemType = SideMenuItemType.MenuSectionSeparator, ItemDefaultGroup = 1 });

        var contactList = Get<IContactListPageService>().GetContactListPage(new FlyoutPage());
        layout.IncidentsViewModel = Get<FeedbackViewModel>(); // as MainLayout sets it
        // A single critical incident, so FeedbackPage's IncidentsCollection should end up with
        // exactly one child.
        layout.IncidentsViewModel.Incidents.Add(new IncidentViewModel("No Internet", "Offline", Severity.Critical, 1, DateTimeOffset.Now));
        var feedback = new FeedbackPage(layout, layout.IncidentsViewModel, navigation, logger, services);
        var sounds = new SelectNotificationSoundPage(Get<NotificationsSoundManagingViewModel>(), layout, navigation,
            new NotificationCategory { NotificationSubCategories = [] }, null, NotificationEntityType.NotificationCategory, Get<IStatusBarService>());
        // The modal stack must end up equal to this array, so each page has to be pushed modally,
        // in this order, by OpenPageAsync.
        Page[] pages =
        [
            contactList, feedback, sounds,
            new ManageNotificationsPage(Get<ManageNotificationsViewModel>(), layout, navigation, popups, Get<IStatusBarService>()),
            factory.ConstructPage<ReportsAndDebriefsPage>("/ReportsDebriefs"), factory.ConstructPage<ExternalLinksPage>("https://example.org/"),
            new AppstatusIndicatorModal(new() { MainLayoutViewModel = layout, Logger = logger, MainPageNavigationWrapper = navigation, ServiceProvider = services, JsContextService = js }),
            new FeatureModal(new() { MainLayoutViewModel = layout, FeaturePopupsViewModel = Get<FeaturePopupsViewModel>(), Logger = logger, MainPageNavigationWrapper = navigation, JsContextService = js }),
            new AppsManagingPage(layout, navigation),
        ];
        foreach (var page in pages)
        {
            await navigation.OpenPageAsync(page);
        }
        // These go through the popup wrapper onto MopupService's stack, which is read back when
        // the views are collected.
        foreach (var popup in new Mopups.Pages.PopupPage[]
        {
            new SetupCategoryPopupPage(popups, layout), new WorkflowInfoPopupPage(popups), new MAUIConfirmationPopupRESPasswordSetup(popups, layout, "/settings"),
            new StatusIndicatorsLegendPopup(layout, popups)
        })
        {
            await popups.OpenPopupAsync(popup);
        }
        // The message is expected to open a SettingsUnsavedChangesPopupPage; it is found among the
        // collected views later.
        WeakReferenceMessenger.Default.Send(new SettingsUnsavedChangesMessage());
        Popup[] toolkitPopups =
        [
            new GenericPopup(new() { MainLayoutViewModel = layout, Button2Text = "Ok" }), new GenericPopupCommon(new() { Button2Text = "OK" }),
            new MyDomicileRepPopup(Get<MyDomicileRepViewModel>()), new DownloadConfirmationPopup(layout)
        ];
        foreach (var popup in toolkitPopups)
        {
            // The task is not awaited, so the test carries on while the popups stay open.
            _ = app.MainPage.ShowPopupAsync(popup);
        }

        Assert.Equal(pages, app.MainPage.Navigation.ModalStack);
        // Besides the pushed pages, the check covers the main page, the inner pages, the
        // navigation bar and template views built directly.
        var views = new List<Element>(pages) { app.MainPage, contactList.RootPage, feedback.Flyout, (Element)Get<IControlsService>().GetNavigationBar(),
            new IncidentView(), new CategoryItemView(), new SubCategoryCellView(), new SideMenuItemView { NavMenuItem = new NavMenuItemData { Title = "Inbox" } },
            new MenuSectionTitleView { SectionTitle = "APPS" }, new MenuSectionSeparatorView() };
        views.AddRange(MopupService.Instance.PopupStack);
        views.AddRange(toolkitPopups);
        Assert.Contains(views, view => view is SettingsUnsavedChangesPopupPage);
        // Every element a view's XAML names is there (AppstatusIndicatorModal and FeatureModal log
        // and swallow a failed load).
        foreach (var view in views)
        {
            // Fields generated for named XAML elements carry GeneratedCodeAttribute; a null one
            // means the view's XAML did not load or the named element was not created.
            foreach (var field in view.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                         .Where(field => field.IsDefined(typeof(GeneratedCodeAttribute))))
            {
                Assert.True(field.GetValue(view) != null, $"{view.GetType().Name}.{field.Name}");
            }
        }

        Assert.IsType<IncidentView>(Assert.Single(feedback.FindByName<StackLayout>("IncidentsCollection").Children));
        // ApplicationStyles' templates: the app managing rows (header, app, divider; the page on top
        // keeps its binding context), a sound, the side menu entries.
        var rows = pages[^1].FindByName<StackLayout>("slApps").Children;
        Assert.Equal(3, rows.Count);
        Assert.All(rows, row => Assert.IsType<StackLayout>(row));
        Assert.IsType<StackLayout>(sounds.FindByName<CollectionView>("cvSounds").ItemTemplate.CreateContent());
        // Each of the three side menu item types must map to a template that builds a StackLayout;
        // the container argument is not needed for the choice.
        var selector = new SideMenuItemDataTemplateSelector();
        Assert.All(new[] { SideMenuItemType.MenuItem, SideMenuItemType.MenuSectionTitle, SideMenuItemType.MenuSectionSeparator },
            type => Assert.IsType<StackLayout>(selector.SelectTemplate(new NavMenuItemData { ItemType = type }, null).CreateContent()));
    });

    [Fact]
    public Task TheThemeSwitchSwapsTheDictionaryTheViewsRead() => OnRunningAppAsync(async (app, services, device) =>
    {
        var themes = services.GetRequiredService<IApplicationThemeManager>();
        var reports = services.GetRequiredService<IWebsiteExternalLinksPagesFactory>().ConstructPage<ReportsAndDebriefsPage>("/ReportsDebriefs");
        await services.GetRequiredService<IMainPageNavigationWrapper>().OpenPageAsync(reports);
        var content = reports.FindByName<Grid>("ContentPageView");
        // The app starts in the light theme, with a white main page.
        Assert.Equal(Colors.White, app.MainPage.BackgroundColor);

        // The page opened before the switch changes colour as well, so its background is read from
        // the swapped dictionary, not fixed when it loaded.
        device.SetDarkTheme(true);
        themes.SetAppThemeToDeviceTheme();
        Assert.Equal(Color.FromArgb("#212121"), app.MainPage.BackgroundColor);
        Assert.Equal(Color.FromArgb("#212121"), content.BackgroundColor);
        Assert.Equal(Colors.White, (Color)app.Resources["TextPrimary"]);

        device.SetDarkTheme(false);
        themes.SetAppThemeToDeviceTheme();
        Assert.Equal(Colors.White, content.BackgroundColor);
        Assert.Equal(Color.FromArgb("#263238"), (Color)app.Resources["TextPrimary"]);
        // After two switches exactly one theme dictionary is merged, so a switch replaces the
        // previous one rather than adding another.
        Assert.Single(app.Resources.MergedDictionaries, dictionary => dictionary is LightTheme or DarkTheme);
    });
}
