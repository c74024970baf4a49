/*
 * Each test starts the app signed in, on a new data folder, through SignedInStartAsync. It then
 * acts the way a user would: it runs commands, switch changes and clicks on the UI thread, or
 * renders the app's Blazor components with bUnit, which falls back to the running app's services.
 * Results are checked in the app's view models and popup stack, and in rows read back from the
 * server's REST API with the user's own token. Many effects land asynchronously, so the tests poll
 * with WaitAsync rather than assert at once. The messenger, the Mopups stack, Application.Current
 * and the server's state are shared by every test in the collection.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using Bunit;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Constants.CustomThemeDetails;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.Common;
using DALVINOR.Inbox.Mobile.UI.Pages.Feedback;
using DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;
using DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging;
using DALVINOR.Inbox.Mobile.UI.Pages.Settings;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Controls;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.Shared;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using IeuanWalker.Maui.Switch;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Mopups.Pages;
using Mopups.Services;

namespace DALVINOR.Inbox.Mobile.Tests.Jobs;

/// <summary>
/// Managing notifications and their sounds, theme and text size, the forced update check and the
/// status indicator, from a signed-in start of the app on the Android host stand-in against the
/// server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class SettingsJobsTests(InboxServerFixture server)
{
    /// <summary>
    /// The signed-in user; the seeded row ids the tests read, such as "s-100002-3" and "c-100002",
    /// embed it.
    /// </summary>
    private const string UserId = "100002";

    /// <summary>
    /// A first start, sign-in as the user, and a start again on the same phone (the signed-in start).
    /// </summary>
    private static async Task<(BlazorWebView View, AndroidDevice Device)> SignedInStartAsync()
    {
        // A new temporary folder for each call keeps tests apart, and both installs below reuse it
        // so the second start finds what the first sign-in stored.
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The first launch on the empty folder.
        var view = await AppStart.LaunchAsync(AndroidHost.Install(folder));
        // A start goes on off the UI thread (to the sign-in page, or signed in to the dashboard);
        // it ends before the user acts.
        await view.RenderAsync();
        // Authorize must run on the UI thread; getting "/dashboard" back proves the sign-in
        // succeeded before the restart depends on it.
        Assert.Equal("/dashboard", await MainThread.InvokeOnMainThreadAsync(() => Get<AuthorizationViewModel>(view).Authorize(UserId, "Inbox#2025")));
        // A second install on the same folder acts as a new process on the same phone. The
        // returned device is this one, so later checks of channels, intents and exceptions see the
        // signed-in start.
        var device = AndroidHost.Install(folder);
        view = await AppStart.LaunchAsync(device);
        await view.RenderAsync();
        return (view, device);
    }

    /// <summary>
    /// Resolves from the provider the running app built, so the view models here are the ones its
    /// pages are bound to.
    /// </summary>
    private static T Get<T>(BlazorWebView view) => view.Services.GetRequiredService<T>();

    /// <summary>
    /// MAUI elements and bound properties are changed only on the main thread, so test actions are
    /// sent there.
    /// </summary>
    private static Task OnMain(Action action) => MainThread.InvokeOnMainThreadAsync(action);

    /// <summary>
    /// Polls up to 300 times, 50 ms apart (about 15 seconds), then checks once more. The loop can
    /// end just by running out of attempts, so the final assertion is what fails, with the message
    /// naming what was awaited.
    /// </summary>
    private static async Task WaitAsync(Func<bool> done, string what)
    {
        for (int wait = 0; wait < 300 && !done(); wait++)
        {
            await Task.Delay(50);
        }
        Assert.True(done(), what);
    }

    /// <summary>Renders the app's components with its services, for clicks.</summary>
    private static BunitContext Blazor(BlazorWebView view)
    {
        // Loose mode lets JS calls the test has not set up return defaults instead of throwing;
        // the calls are still recorded in Invocations.
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        // Services not registered in the bUnit context come from the app, so the rendered
        // components share state with the MAUI side.
        context.Services.AddFallbackServiceProvider(view.Services);
        return context;
    }

    /// <summary>
    /// The theme page, once its theme control has applied the stored theme in the background as it
    /// does on opening (a user sees the page before choosing).
    /// </summary>
    private static async Task<IRenderedComponent<ManageApplicationTheme>> RenderThemePageAsync(BunitContext context)
    {
        // Completed by the first UserConfigurationUpdatedMessage; TrySetResult ignores any later
        // ones.
        var applied = new TaskCompletionSource();
        // The messenger holds its recipients weakly; this local keeps the listener alive until it
        // is unregistered.
        var listener = new object();
        // Registered before Render, so a message sent while the page first renders is not missed.
        WeakReferenceMessenger.Default.Register<UserConfigurationUpdatedMessage>(listener, (_, _) => applied.TrySetResult());
        var page = context.Render<ManageApplicationTheme>();
        // Throws TimeoutException if the theme is not applied within 15 seconds.
        await applied.Task.WaitAsync(TimeSpan.FromSeconds(15));
        // Unregistering stops the closure from reacting to later messages in other tests.
        WeakReferenceMessenger.Default.UnregisterAll(listener);
        return page;
    }

    /// <summary>The modal page on top, read on the UI thread.</summary>
    private static Page Top() =>
        MainThread.InvokeOnMainThreadAsync(() => Application.Current!.MainPage!.Navigation.ModalStack.LastOrDefault()).GetAwaiter().GetResult();

    /// <summary>
    /// The newest popup of that type on the Mopups stack, or null when none is open; tests use null
    /// to prove a popup closed.
    /// </summary>
    private static T Popup<T>() where T : PopupPage => MopupService.Instance.PopupStack.OfType<T>().LastOrDefault();

    /// <summary>
    /// An HTTP client separate from the app's, carrying a token made by the fixture for the same
    /// user, so the tests read what the server really stored.
    /// </summary>
    private HttpClient ServerAsUser()
    {
        var http = new HttpClient { BaseAddress = new Uri(server.Url) };
        http.DefaultRequestHeaders.Authorization = new("Bearer", InboxServerFixture.TokenFor(UserId, "jkim"));
        return http;
    }

    /// <summary>
    /// Fetches the whole list for the table and picks the row by id; Single throws if the row is
    /// missing or appears twice.
    /// </summary>
    private static async Task<JsonNode> RowAsync(HttpClient http, string table, string id) =>
        (await http.GetFromJsonAsync<JsonObject>($"/api/v1.0/currentUser/{table}"))!["items"]!.AsArray().Single(row => (string)row!["id"]! == id)!;

    /// <summary>The subscriptions page as Settings opens it ("Manage notifications"), once it is built and listening.</summary>
    private static async Task<(ManageNotificationsViewModel ViewModel, ManageNotificationsPage Page)> OpenManageNotificationsAsync(BlazorWebView view)
    {
        var viewModel = Get<ManageNotificationsViewModel>(view);
        var navigation = Get<IMainPageNavigationWrapper>(view);
        // MAUI pages are built on the main thread; the page gets the same services the app would
        // pass it.
        var page = await MainThread.InvokeOnMainThreadAsync(() => new ManageNotificationsPage(viewModel, Get<MainLayoutViewModel>(view), navigation, Get<IPopupWrapper>(view), Get<IStatusBarService>(view)));
        await MainThread.InvokeOnMainThreadAsync(() => navigation.OpenPageAsync(page));
        // The page registers for SaveChangesBeforeLeavingMessage once it is set up, which is how
        // the test knows it is listening.
        await WaitAsync(() => WeakReferenceMessenger.Default.IsRegistered<SaveChangesBeforeLeavingMessage>(page), "the page is built");
        return (viewModel, page);
    }

    /// <summary>
    /// The seed makes the contract subscription active, not important, with the "click" sound. A
    /// second installation, "other-phone", gives the server another device to ask to refresh.
    /// </summary>
    [Fact]
    public async Task SettingUpASubcategoryInItsPopupSavesTheSubscriptionAndAsksTheUsersOtherDevicesToSynchronize()
    {
        var http = ServerAsUser();
        (await http.PutAsJsonAsync("/api/v1.0/currentUser/subscriptions/s-100002-3", new { id = "s-100002-3", userId = UserId, notificationSubCategoryId = "sub-contract", isActive = true, isHighPriority = false, sound = "click" })).EnsureSuccessStatusCode();
        (await http.PutAsJsonAsync("/api/v1.0/installations", new { installationId = "other-phone", platform = "fcmv1", pushChannel = "token" })).EnsureSuccessStatusCode();
        var (view, _) = await SignedInStartAsync();
        var layout = Get<MainLayoutViewModel>(view);
        // Opened from the wizard's notification step, as it does.
        layout.IsNavigatedFromWizard = true;
        var (viewModel, page) = await OpenManageNotificationsAsync(view);
        // Union News is checked because its subscription is active.
        var union = viewModel.Categories.Single(category => category.Name == "Union News");
        Assert.True(union.IsChecked);

        // The info button explains the workflow, in the app's theme.
        await OnMain(() => page.FindByName<ImageButton>("imgBtnInfo").SendClicked());
        // The info popup is bound to the layout view model, which is where the theme comes from.
        var info = Popup<WorkflowInfoPopupPage>();
        Assert.Same(layout, info.BindingContext);
        await OnMain(() => info.FindByName<ImageButton>("imgBtnGoBack").SendClicked());
        // Going back removes the popup from the stack.
        Assert.Null(Popup<WorkflowInfoPopupPage>());

        // A tap on the subcategory opens its popup, showing its state.
        await OnMain(() => viewModel.SubCategory_CheckedChanged.Execute("sub-contract"));
        // The popup's switches show the stored state; Save stays disabled until something changes.
        var popup = Popup<SetupCategoryPopupPage>();
        Assert.True(popup.FindByName<CustomSwitch>("swNotifications").IsToggled);
        Assert.False(popup.FindByName<CustomSwitch>("swImportant").IsToggled);
        Assert.True(viewModel.IsSaveButtonDisabled);

        // Toggling Important updates the category right away and enables Save.
        await OnMain(() => popup.FindByName<CustomSwitch>("swImportant").IsToggled = true);
        Assert.True(union.IsImportant);
        Assert.False(viewModel.IsSaveButtonDisabled);
        // Tapping the background closes the popup and keeps the change.
        await OnMain(popup.TapBackground);
        // A second subcategory turned off: the save pushes both, and asks the other phone once.
        await OnMain(() => viewModel.SubCategory_CheckedChanged.Execute("sub-scheduling"));
        await OnMain(() => Popup<SetupCategoryPopupPage>().FindByName<CustomSwitch>("swNotifications").IsToggled = false);
        await OnMain(Popup<SetupCategoryPopupPage>().TapBackground);
        // Counts occurrences of the refresh request for "other-phone" in the server's state file.
        // Split returns one more piece than there are matches, so two requests give three pieces,
        // which is 2.
        int Asked() => File.ReadAllText(server.StateFile).Split("\"other-phone\",\"action\":\"refreshSubscriptions\"").Length - 1;
        // A baseline taken before the save, so requests made earlier do not count.
        int asked = Asked();
        await OnMain(() => viewModel.SaveSelectedCategories.Execute(null));

        await WaitAsync(() => Asked() > asked, "the other phone is asked to synchronize");
        // After the count grows, it must have grown by exactly one: two changed subcategories lead
        // to a single refresh request.
        Assert.Equal(asked + 1, Asked());
        var saved = await RowAsync(http, "subscriptions", "s-100002-3");
        // The subscription is active and important and keeps its "click" sound.
        Assert.Equal((true, true, "click"), ((bool)saved["isActive"]!, (bool)saved["isHighPriority"]!, (string)saved["sound"]!));
        Assert.False((bool)(await RowAsync(http, "subscriptions", "s-100002-1"))["isActive"]!);
        // The save clears the wizard flag set before the page opened.
        Assert.False(layout.IsNavigatedFromWizard);
    }

    [Fact]
    public async Task ASoundChosenForACategoryFromItsPopupIsPlayedAndSavedForItsSubcategoriesOnTheirChannels()
    {
        // The seed gives the bulletins subscription the "off" sound, so the choice below is a real
        // change.
        var http = ServerAsUser();
        (await http.PutAsJsonAsync("/api/v1.0/currentUser/subscriptions/s-100002-2", new { id = "s-100002-2", userId = UserId, notificationSubCategoryId = "sub-bulletins", isActive = true, isHighPriority = false, sound = "off" })).EnsureSuccessStatusCode();
        var (view, device) = await SignedInStartAsync();
        // MainActivity made one notification channel per sound, playing the sound's raw resource.
        var channels = device.NotificationManager.NotificationChannels.ToDictionary(channel => channel.Id, channel => channel.Sound.ToString());
        // Exactly one channel for each sound the app lists, compared as sorted sequences.
        Assert.Equal(DALVINOR.Inbox.Mobile.UI.Constants.NotificationSounds.GetNotificationSounds().Order(), channels.Keys.Order());
        // The channel's sound URI ends with the raw resource's id.
        Assert.EndsWith($"/{DALVINOR.Inbox.Mobile.UI.Resource.Raw.harp_motif}", channels["harp-motif"]);

        var (viewModel, _) = await OpenManageNotificationsAsync(view);
        await OnMain(() => viewModel.Category_CheckedChanged.Execute("Safety"));
        // The sound button closes the category popup and opens the sound page as a modal.
        await OnMain(() => Popup<SetupCategoryPopupPage>().FindByName<ImageButton>("imgBtnSound").SendClicked());
        await WaitAsync(() => Top() is SelectNotificationSoundPage, "the sound page opens");
        Assert.Null(Popup<SetupCategoryPopupPage>());
        var sounds = (NotificationsSoundManagingViewModel)Top().BindingContext;
        // The current sound, "off", is the one shown with the checked radio image.
        Assert.Equal("radio_button_checked_light", sounds.SoundList.Single(sound => sound.SoundName == "off").ImageSource);

        await OnMain(() => sounds.Sound_CheckedChanged.Execute(sounds.SoundList.Single(sound => sound.SoundName == "harp-motif")));
        Assert.False(sounds.IsSaveButtonDisabled);
        await OnMain(() => sounds.SaveSound.Execute(null));
        await WaitAsync(() => Top() is ManageNotificationsPage, "the sound page closes");
        var safety = viewModel.Categories.Single(category => category.Name == "Safety");
        // The category shows "On" while its single subcategory takes the chosen id and its display
        // name.
        Assert.Equal(("On", "harp-motif", "Harp Motif"), (safety.SoundName, safety.NotificationSubCategories.Single().SoundName, safety.NotificationSubCategories.Single().DisplayName));

        await OnMain(() => viewModel.SaveSelectedCategories.Execute(null));
        // Polls the server row until the saved sound appears.
        await WaitAsync(() => RowAsync(http, "subscriptions", "s-100002-2").Result["sound"]!.ToString() == "harp-motif", "the sound is saved");
        // Playing the chosen sound and saving it raised nothing on the UI thread.
        Assert.Empty(device.UiThreadExceptions);
    }

    [Fact]
    public async Task LeavingTheSubscriptionsWithUnsavedChangesAsksFirstAndSaveAndLeaveSavesThem()
    {
        // The seed stores scheduling as inactive, so turning it on below is an unsaved change.
        var http = ServerAsUser();
        (await http.PutAsJsonAsync("/api/v1.0/currentUser/subscriptions/s-100002-1", new { id = "s-100002-1", userId = UserId, notificationSubCategoryId = "sub-scheduling", isActive = false, isHighPriority = false, sound = "off" })).EnsureSuccessStatusCode();
        var (view, _) = await SignedInStartAsync();
        var (viewModel, page) = await OpenManageNotificationsAsync(view);
        await OnMain(() => viewModel.SubCategory_CheckedChanged.Execute("sub-scheduling"));
        await OnMain(() => Popup<SetupCategoryPopupPage>().FindByName<CustomSwitch>("swNotifications").IsToggled = true);
        await OnMain(Popup<SetupCategoryPopupPage>().TapBackground);

        // Back with a change unsaved: the page stays and asks.
        await OnMain(() => page.FindByName<ImageButton>("imgBtnGoBack").SendClicked());
        var ask = Popup<SettingsUnsavedChangesPopupPage>();
        // While the popup asks, the subscriptions page stays on top of the modal stack.
        Assert.Same(page, Top());
        // The button is found by its text among the popup's descendants.
        await OnMain(() => ask.GetVisualTreeDescendants().OfType<Button>().Single(button => button.Text == "Save & Leave").SendClicked());

        await WaitAsync(() => Top() != page, "the page closes");
        Assert.Null(Popup<SettingsUnsavedChangesPopupPage>());
        // Polls until the server shows the subscription active.
        await WaitAsync(() => (bool)RowAsync(http, "subscriptions", "s-100002-1").Result["isActive"]!, "the change is saved");
    }

    [Fact]
    public async Task AThemeAndATextSizeApplyAtOnceAndTheirSaveKeepsThemInTheUsersConfiguration()
    {
        var (view, device) = await SignedInStartAsync();
        var http = ServerAsUser();
        var layout = Get<MainLayoutViewModel>(view);
        // The user's theme follows the device's.
        device.SetDarkTheme(true);
        // With auto theme on, the user's configuration follows the device's dark mode.
        await WaitAsync(() => layout.UserApplicationConfiguration.IsDark, "the device's dark theme is followed");
        // The dark theme dictionary is merged into the application resources.
        Assert.Contains(Application.Current!.Resources.MergedDictionaries, dictionary => dictionary is DALVINOR.Inbox.Mobile.UI.Resources.Themes.DarkTheme);

        var context = Blazor(view);
        var theme = await RenderThemePageAsync(context);
        // The stored configuration is on auto before the user chooses.
        Assert.Contains("interface in:  Auto", theme.Markup);
        // The second radio is Light; as checked below, it stores theme 1 and turns auto off.
        await theme.FindAll("input.mud-radio-input")[1].ClickAsync(new());
        // The theme applies before any save, which marks the settings as changed.
        await WaitAsync(() => !layout.UserApplicationConfiguration.IsDark && !layout.UnSavedSettingsChanges.SettingsNotChanged, "the light theme is shown");
        // The layout renders again on the change (StateHasChangedMessage), enabling Save.
        theme.Render();
        await theme.Find("#save-button").ClickAsync(new());
        // Leaving after the save is seen as a recorded "history.back" JS call.
        await WaitAsync(() => context.JSInterop.Invocations.Any(call => call.Identifier == "history.back"), "the page goes back once saved");
        var configuration = await RowAsync(http, "configurations", "c-100002");
        Assert.Equal((1, false), ((int)configuration["theme"]!, (bool)configuration["isAutoThemeEnabled"]!));
        // Disposed before the next bUnit context is made.
        await context.DisposeAsync();
        // A chosen theme no longer follows the device.
        foreach (bool dark in new[] { false, true })
        {
            device.SetDarkTheme(dark);
            // An empty action queued on the main thread lets the theme-change work already queued
            // run before the check.
            await OnMain(() => { });
        }
        // With auto turned off, the device's switch to dark leaves the app light.
        Assert.False(layout.UserApplicationConfiguration.IsDark);

        await using var sizeContext = Blazor(view);
        var size = sizeContext.Render<ManageApplicationTextSize>();
        // Slider value 2 switches the active theme to large fonts at once, before any save.
        await size.Find("#slider").InputAsync(new() { Value = "2" });
        Assert.Same(CustomTheme.LargeFontsTheme, layout.ActiveTheme);
        // Rendering again picks up the change, so Save is enabled.
        size.Render();
        await size.Find("#save-button").ClickAsync(new());
        await WaitAsync(() => (int)RowAsync(http, "configurations", "c-100002").Result["fontSize"]! == 2, "the size is saved");
        // Saving the text size leaves the saved theme at 1.
        Assert.Equal(1, (int)(await RowAsync(http, "configurations", "c-100002"))["theme"]!);
    }

    [Fact]
    public async Task DiscardingAnUnsavedThemeOnLeavingRestoresTheThemeBefore()
    {
        var (view, _) = await SignedInStartAsync();
        var http = ServerAsUser();
        // The configuration row as JSON, kept to prove below that nothing was written.
        string before = (await RowAsync(http, "configurations", "c-100002")).ToJsonString();
        var layout = Get<MainLayoutViewModel>(view);
        // Settings names the page and navigates to it.
        layout.CurrentPageName = "Theme";
        // As the navigation interceptor sets the bar for the route: back, no settings and inbox buttons.
        layout.ExpandNavMenu(useBackButton: true, noSettingAndInboxButtons: true);
        await using var context = Blazor(view);
        var theme = await RenderThemePageAsync(context);
        // The third radio is Dark, which applies at once.
        await theme.FindAll("input.mud-radio-input")[2].ClickAsync(new());
        await WaitAsync(() => layout.UserApplicationConfiguration.IsDark, "the dark theme is shown");

        // Back (the bar's button, or the device's): the unsaved change asks first.
        await OnMain(() => WeakReferenceMessenger.Default.Send(new BlazorPageBackButtonPressedMessage()));
        await WaitAsync(() => Popup<SettingsUnsavedChangesPopupPage>() != null, "leaving asks first");
        // The confirmation is answered by button text.
        await OnMain(() => Popup<SettingsUnsavedChangesPopupPage>().GetVisualTreeDescendants().OfType<Button>().Single(button => button.Text == "Discard & Leave").SendClicked());

        await WaitAsync(() => !layout.UserApplicationConfiguration.IsDark, "the theme before is back");
        Assert.Null(Popup<SettingsUnsavedChangesPopupPage>());
        // The server row is byte-for-byte what it was, so the discarded theme was never saved.
        Assert.Equal(before, (await RowAsync(http, "configurations", "c-100002")).ToJsonString());
    }

    [Fact]
    public async Task AnUnsupportedVersionShowsTheUpdateDialogWhoseButtonOpensTheStore()
    {
        // The seeded minimum version (2.9.0) is met: a signed-in start shows no dialog.
        var (view, device) = await SignedInStartAsync();
        // Rendering after the start shows no update dialog.
        Assert.DoesNotContain("Update Now", await view.RenderAsync());
        Assert.False(Get<UpdateDialogViewModel>(view).IsUpdateAppDialogShown);

        // Raised past the app's version (2.10.0), the next start shows it.
        InboxServerFixture.ChangeState(data => data.Api["supportedVersion"]!["minimum"] = "3.0.0");
        // The finally restores the minimum even if the launch throws, so other tests in the
        // collection see the seeded value.
        try
        {
            // A restart on the same data folder is a signed-in start that reads the raised
            // minimum.
            device = AndroidHost.Install(device.DataFolder);
            view = await AppStart.LaunchAsync(device);
        }
        finally
        {
            InboxServerFixture.ChangeState(data => data.Api["supportedVersion"]!["minimum"] = "2.9.0");
        }
        string html = await view.RenderAsync();
        Assert.Contains("Update Now", html);
        var dialog = Get<UpdateDialogViewModel>(view);
        Assert.True(dialog.IsUpdateAppDialogShown);
        // Opening the store starts an intent on the device, which the next line looks for.
        await dialog.OpenApplicationInStoreAsync();
        Assert.Contains(device.StartedIntents, intent => intent.Data?.ToString() == "https://play.google.com/store/apps/details?id=com.example.memberportal.mobile");

        // Before the forced-update date the dialog counts down and lets the user delay.
        var preferences = Get<IPreferencesService>(view);
        // About 2 days, 3 hours and 5 minutes ahead. The description keeps the two largest units,
        // and the 5 spare minutes keep the expected "2 days, 3 hours" true while the test runs.
        preferences.SetToDefault("forcedUpdatedDate", DateTime.UtcNow.AddDays(2).AddHours(3).AddMinutes(5));
        // Passing false makes the dialog build its texts again from the stored date.
        dialog.SetAppSupportedFlag(false);
        Assert.Equal(("New App Version Available", "An update will be required in 2 days, 3 hours.", "Delay Update", true),
            (dialog.UpdateDialogTitleText, dialog.UpdateDialogDescription, dialog.UpdateDialogCancelText, dialog.UpdateDialogCancelVisibility));
        // About 1 hour, 20 minutes and 30 seconds ahead; the spare seconds keep "1 hour, 20
        // minutes" (singular hour) true as time passes.
        preferences.SetToDefault("forcedUpdatedDate", DateTime.UtcNow.AddHours(1).AddMinutes(20).AddSeconds(30));
        dialog.SetAppSupportedFlag(false);
        Assert.Equal("An update will be required in 1 hour, 20 minutes.", dialog.UpdateDialogDescription);
        dialog.SetAppSupportedFlag(true);
        // Passing true hides the dialog.
        Assert.False(dialog.IsUpdateAppDialogShown);
    }

    [Fact]
    public async Task TheStatusIndicatorShowsTheOpenIncidentAndOfflineTheLostConnection()
    {
        var (view, device) = await SignedInStartAsync();
        var layout = Get<MainLayoutViewModel>(view);
        // The warning incident open on the server gives the alert icon once the status has been
        // fetched.
        await WaitAsync(() => layout.MauiStatusIndicatorIconSource == "/images/mainnavmenu/status_alert", "the warning incident is shown");
        Assert.True(layout.IsCommonIncidentVisible);

        // A tap on the indicator shows the incident; "View All" lists the open incidents.
        var popups = Get<INativePopupService>(view);
        await OnMain(() => popups.ShowAppStatusInfo());
        await WaitAsync(() => Top() is AppstatusIndicatorModal, "the incident opens");
        var modal = (AppstatusIndicatorModal)Top();
        // The modal's title is the incident's title; its button offers "View All".
        Assert.Equal(("Crew scheduling outage", "View All"), (modal.FindByName<Label>("LabelTitleText").Text, modal.FindByName<Button>("PopupButton").Text));
        // "View All" opens the incidents page; its side menu opens the item tapped.
        await OnMain(() => modal.FindByName<Button>("PopupButton").SendClicked());
        await WaitAsync(() => Top() is FeedbackPage, "the incidents page opens");
        // slMenuItems is the flyout's menu container, read straight off the sidebar page.
        var menu = ((SidebarNavigationPage)((FeedbackPage)Top()).Flyout).slMenuItems;
        // Reads the visual tree on the main thread and blocks the test thread until it has the
        // items.
        SideMenuItemView[] Items() => MainThread.InvokeOnMainThreadAsync(() => menu.GetVisualTreeDescendants().OfType<SideMenuItemView>().ToArray()).GetAwaiter().GetResult();
        await WaitAsync(() => Items().Any(), "the side menu is built");
        var about = Items().Single(item => item.NavMenuItem.Route == ApplicationRoutes.ABOUT_APP);
        // Calls TapGestureRecognizer's non-public SendTapped through reflection to act as a real
        // tap, with the item as sender.
        await OnMain(() => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(about.GestureRecognizers.OfType<TapGestureRecognizer>().Single(), [about, null]));
        var navigation = view.Services.GetRequiredService<NavigationManager>();
        // The incidents page closes and Blazor navigates to the About route.
        await WaitAsync(() => Top() is not FeedbackPage && navigation.Uri.EndsWith(ApplicationRoutes.ABOUT_APP), "the item's page opens");
        await OnMain(() => popups.ShowAppStatusInfo());
        await WaitAsync(() => Top() is AppstatusIndicatorModal, "the incident opens again");
        await using (var context = Blazor(view))
        {
            // With IsDarkMode set, the incidents section carries the dark background class.
            Assert.Contains("background-dark", context.Render<IncidentsView>(parameters => parameters.Add(incidents => incidents.IsDarkMode, true)).Find("section").ClassName);
        }

        await OnMain(() => device.SetOnline(false));
        // Going to the background and back to the foreground makes the app check the connection
        // again.
        await device.MoveToBackgroundAsync();
        await device.BringToForegroundAsync();
        await WaitAsync(() => layout.MauiStatusIndicatorIconSource == "/images/mainnavmenu/status_offline", "the lost connection is shown");
        // A change in status closes the open incident modal.
        await WaitAsync(() => Top() is not AppstatusIndicatorModal, "the open incident closes as the status changes");
        await OnMain(() => popups.ShowAppStatusInfo());
        await WaitAsync(() => Top() is AppstatusIndicatorModal, "the offline state opens");
        modal = (AppstatusIndicatorModal)Top();
        // Offline, the modal reports the lost connection and offers Retry.
        Assert.Equal(("No Internet Connection", "Retry"), (modal.FindByName<Label>("LabelTitleText").Text, modal.FindByName<Button>("PopupButton").Text));
        await OnMain(() => device.SetOnline(true));
    }
}
