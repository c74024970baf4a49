/*
 * Runs sign-in, the app lock, sign-out, the first-run wizard and the authentication settings page
 * end to end. Each test launches a freshly installed device and drives it through the app's own
 * view models, rendered Blazor pages and popups. It then reads the server's state file, or calls
 * the server's API as the user, to check what was stored. The server is shared through the
 * collection fixture, so a test that changes a seeded user's configuration or subscription
 * restores it in finally, and the first test deletes any configuration left by earlier runs.
 * Navigation, sync and popups finish asynchronously, so the tests wait by polling.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using Bunit;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.MsalClient;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI.Controls.Popups;
using DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.Popups;
using DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;
using DALVINOR.Inbox.Mobile.UI.Pages.Wizard;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using IeuanWalker.Maui.Switch;
using Mopups.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using AuthenticationSettingsPage = DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.AuthenticationSettings;
using IAuthorizationService = DALVINOR.Inbox.Mobile.Infrastructure.IAuthorizationService;

namespace DALVINOR.Inbox.Mobile.Tests.Jobs;

/// <summary>
/// Sign in, app lock, sign out, the wizard and the authentication settings page, from the app's
/// start on the Android host stand-in (stubs/Android.Host) against the server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class AuthJobsTests(InboxServerFixture server)
{
    /// <summary>
    /// A fresh phone with the app started.
    /// </summary>
    private static async Task<(AndroidDevice Device, BlazorWebView View)> LaunchAsync()
    {
        // Installs into a new temporary directory for each launch.
        AndroidDevice device = AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        var view = await AppStart.LaunchAsync(device);
        // The start goes on to the sign-in page off the UI thread; it ends before the user acts.
        await view.RenderAsync();
        return (device, view);
    }

    /// <summary>Signs in from the sign-in page's view model and goes on to the route it gives, as the page does.</summary>
    private static async Task<string> SignInAsync(BlazorWebView view, string employeeNumber, string password)
    {
        // Authorize runs on the main thread and returns a route. Rendering that route afterwards
        // reproduces the page's own navigation.
        var authorization = view.Services.GetRequiredService<AuthorizationViewModel>();
        string route = await MainThread.InvokeOnMainThreadAsync(() => authorization.Authorize(employeeNumber, password));
        await view.RenderAsync(route);
        return route;
    }

    /// <summary>The user's live rows of a table ("Tables") or a kind of record ("Records") in the server's state.</summary>
    private JsonNode[] ServerRows(string section, string kind, string owner) =>
        JsonNode.Parse(File.ReadAllText(server.StateFile))![section]![kind]?.AsArray()
            .Where(row => row!["Owner"]?.ToString() == owner && row["Item"]!["deleted"]?.GetValue<bool>() != true)
            .Select(row => row!["Item"]!).ToArray() ?? [];

    /// <summary>
    /// Calls the server directly as the given user, with a bearer token from the fixture and the
    /// base address from INBOX_SERVER_URL.
    /// </summary>
    private static HttpClient ServerAs(string userId) => new()
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("INBOX_SERVER_URL")!),
        DefaultRequestHeaders = { Authorization = new("Bearer", InboxServerFixture.TokenFor(userId, "tests")) }
    };

    /// <summary>
    /// Polls at most 200 times, 50 ms apart, which is about 10 seconds. It then asserts the
    /// condition once more, so a timeout fails the test rather than passing silently.
    /// </summary>
    private static async Task UntilAsync(Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(50);
        }
        Assert.True(condition());
    }

    /// <summary>
    /// Loose JS interop lets pages call JavaScript without setups and records each call. Services
    /// missing from bUnit's container fall back to the launched app's, so rendered pages share view
    /// models and state with that app.
    /// </summary>
    private static BunitContext PagesOf(BlazorWebView view)
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddFallbackServiceProvider(view.Services);
        return context;
    }

    /// <summary>The phone comes back after the app was left for that many minutes (MainActivity.OnResume).</summary>
    private static async Task ResumeAfterAsync(AndroidDevice device, BlazorWebView view, int minutes)
    {
        // Waits until the device is idle before it moves to the background.
        await UntilAsync(() => device.IsIdle);
        await device.MoveToBackgroundAsync();
        // The closing time is written after the move to the background, so the resume reads this
        // value rather than the actual moment of closing.
        view.Services.GetRequiredService<IPreferencesService>().SetToDefault("lastTimeApplicationWasClosed", DateTime.Now.AddMinutes(-minutes));
        await device.BringToForegroundAsync();
        // A resume ends either idle with no lock, or with the PIN popup open.
        await UntilAsync(() => device.IsIdle || Popup.OpenPopups.OfType<PinCodeVerificationPopup>().Any());
    }

    /// <summary>Types a PIN into the lock's popup; a wrong one's "Wrong PIN" popup is closed with its Ok.</summary>
    private static async Task<string> EnterPinAsync(string pin)
    {
        var popup = Popup.OpenPopups.OfType<PinCodeVerificationPopup>().Single();
        // Only the entry's text is set and no button is pressed, so the check must start from the
        // text change.
        await MainThread.InvokeOnMainThreadAsync(() => ((Layout)popup.Content).Children.OfType<Entry>().Single().Text = pin);
        // A right PIN closes the popup and a wrong one opens a GenericPopup, so the wait ends on
        // either one.
        await UntilAsync(() => !Popup.OpenPopups.Contains(popup) || Popup.OpenPopups.OfType<GenericPopup>().Any());
        var wrong = Popup.OpenPopups.OfType<GenericPopup>().SingleOrDefault();
        if (wrong == null)
        {
            return null;
        }
        string text = ((GenericPopupBindingContext)wrong.BindingContext).BodyText;
        // Button2 is the Ok button; clicking it through IButtonController acts like a tap.
        await MainThread.InvokeOnMainThreadAsync(() => ((IButtonController)wrong.FindByName<Button>("Button2")).SendClicked());
        return text;
    }

    [Fact]
    public async Task SignIn_WrongPasswordStaysOut_NewUserIsSetUpAndSentToTheWizard()
    {
        // 100001 has no configuration, as seeded (tests before may have made one).
        using (var http = ServerAs("100001"))
        {
            // Deletes every live configuration of 100001, so the sign-in below sees a new user.
            foreach (var row in ServerRows("Tables", "configurations", "100001"))
            {
                (await http.DeleteAsync($"/api/v1.0/currentUser/configurations/{row["id"]}")).EnsureSuccessStatusCode();
            }
        }

        var (device, view) = await LaunchAsync();
        var layout = view.Services.GetRequiredService<MainLayoutViewModel>();
        // A wrong password keeps the user on /login.
        Assert.Equal("/login", await MainThread.InvokeOnMainThreadAsync(() => view.Services.GetRequiredService<AuthorizationViewModel>().Authorize("100001", "wrong")));
        // The failed sign-in also signs out whatever was left (SignOutMessage), back to this page.
        await UntilAsync(() => layout.CurrentPageName == "Login");
        // No account is stored after the failed sign-in.
        Assert.Null(await view.Services.GetRequiredService<IUserAccountService>().GetUserAccountAsync());

        // The right password, for a user with no configuration, leads to the first wizard step.
        Assert.Equal("/wizard/1", await SignInAsync(view, "100001", "Inbox#2024"));
        Assert.Contains("Welcome to the NEW DALVINOR Pilot Application!", await view.RenderAsync());
        var account = await view.Services.GetRequiredService<IUserAccountService>().GetUserAccountAsync();
        // The stored account keeps the employee number and the password, and the token's user id
        // carries the apaempid prefix.
        Assert.Equal(("100001", "Inbox#2024", "apaempid: 100001"), (account.EmployeeNumber, account.DalvinorPassword, account.AccessTokenInfo.UserId));
        Assert.True(view.Services.GetRequiredService<IPreferencesService>().IsLoggedIn);
        // The offline database file is named after the employee number.
        Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "100001_inboxOfflineData.db")));
        // Sign-in created exactly one configuration, marked as coming from the app.
        var configuration = Assert.Single(ServerRows("Tables", "configurations", "100001"));
        Assert.True(configuration["loggedInFromDalvinorMobile"]!.GetValue<bool>());
        // The push registration finishes after sign-in returns, so it is polled. Its installation
        // id is the Android id and its push channel is the device's FCM token.
        await UntilAsync(() => ServerRows("Records", "installations", "100001").Any(i => i["installationId"]!.ToString() == device.AndroidId));
        Assert.Equal(device.FcmToken, ServerRows("Records", "installations", "100001").Single(i => i["installationId"]!.ToString() == device.AndroidId)["pushChannel"]!.ToString());
    }

    [Fact]
    public async Task SignIn_AnExistingUsersFirstSignInFromTheAppIsMarkedOnTheServerAndOpensTheWizard()
    {
        // The seeded configuration is marked as never signed in from the app, and the change is
        // written through the API rather than the state file.
        var configuration = ServerRows("Tables", "configurations", "100002").Single().AsObject();
        configuration["loggedInFromDalvinorMobile"] = false;
        using (var http = ServerAs("100002"))
        {
            (await http.PutAsJsonAsync($"/api/v1.0/currentUser/configurations/{configuration["id"]}", configuration)).EnsureSuccessStatusCode();
        }

        var (_, view) = await LaunchAsync();

        // The user already has a configuration, but the false flag still sends them to the wizard,
        // and the sign-in sets the flag to true on the server.
        Assert.Equal("/wizard/1", await SignInAsync(view, "100002", "Inbox#2025"));
        Assert.True(ServerRows("Tables", "configurations", "100002").Single()["loggedInFromDalvinorMobile"]!.GetValue<bool>());
    }

    [Fact]
    public async Task Wizard_PreferencesAreSavedToTheServer_FinishOpensTheDashboard()
    {
        var (_, view) = await LaunchAsync();
        await SignInAsync(view, "100001", "Inbox#2024");
        // Reads the server state again on each call, so the polls see fresh values.
        JsonNode Configuration() => ServerRows("Tables", "configurations", "100001").Single();
        // Kept to restore the configuration in finally, and to detect the first save by its
        // changed version.
        var seeded = Configuration().AsObject();
        var theme = view.Services.GetRequiredService<ManageApplicationThemeViewModel>();
        using var context = PagesOf(view);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        try
        {
            // Step 1's continue button must navigate to step 2.
            var wizard = context.Render<Wizard>(parameters => parameters.Add(w => w.ActiveWizardStep, 1));
            await wizard.Find("#continue-button").ClickAsync(new());
            Assert.EndsWith("/wizard/2", navigation.Uri);

            // The theme control first saves the theme it loaded; a choice made while it saves is dropped.
            wizard.Render(parameters => parameters.Add(w => w.ActiveWizardStep, 2));
            // Waits for both signs of that first save before making a choice.
            await UntilAsync(() => Configuration()["version"]!.ToString() != seeded["version"]!.ToString() && !theme.IsBusy);
            // The third radio button picks theme 2, which the layout must then treat as dark; the
            // range input sets font size 2.
            wizard.FindAll("input[type=radio]")[2].Click();
            await UntilAsync(() => Configuration()["theme"]!.GetValue<int>() == 2);
            wizard.Find("input[type=range]").Input("2");
            await UntilAsync(() => Configuration()["fontSize"]!.GetValue<int>() == 2);
            Assert.True(view.Services.GetRequiredService<MainLayoutViewModel>().UserApplicationConfiguration.IsDark);

            // The notification step opens the subscriptions: a subcategory turned off is saved to the server.
            wizard.Render(parameters => parameters.Add(w => w.ActiveWizardStep, 3));
            await wizard.Find("#manage-notifications-button").ClickAsync(new());
            // Waits until the subscriptions page is on top of the modal stack and is registered
            // for SaveChangesBeforeLeavingMessage.
            await UntilAsync(() => Application.Current.Windows[0].Page.Navigation.ModalStack.LastOrDefault() is ManageNotificationsPage page
                && WeakReferenceMessenger.Default.IsRegistered<SaveChangesBeforeLeavingMessage>(page));
            var subscriptions = view.Services.GetRequiredService<ManageNotificationsViewModel>();
            // Checking the subcategory opens its setup popup. Turning its switch off and tapping
            // the background closes the popup, and the save command then sends the change.
            await MainThread.InvokeOnMainThreadAsync(() => subscriptions.SubCategory_CheckedChanged.Execute("sub-scheduling"));
            var popup = MopupService.Instance.PopupStack.OfType<SetupCategoryPopupPage>().Single();
            await MainThread.InvokeOnMainThreadAsync(() => popup.FindByName<CustomSwitch>("swNotifications").IsToggled = false);
            await MainThread.InvokeOnMainThreadAsync(popup.TapBackground);
            await MainThread.InvokeOnMainThreadAsync(() => subscriptions.SaveSelectedCategories.Execute(null));
            // s-100001-2 is the subscription for sub-scheduling, as the restore in finally shows;
            // it is polled until isActive is false.
            await UntilAsync(() => ServerRows("Tables", "subscriptions", "100001").Single(row => (string)row["id"] == "s-100001-2")["isActive"]!.GetValue<bool>() == false);

            wizard.Render(parameters => parameters.Add(w => w.ActiveWizardStep, 4));
            await wizard.Find("#continue-button").ClickAsync(new());
            // Finishing step 4 goes to the dashboard with the navigation menu expanded.
            Assert.EndsWith("/dashboard", navigation.Uri);
            Assert.False(view.Services.GetRequiredService<MainLayoutViewModel>().IsNavMenuCollapsed);
        }
        finally
        {
            // The seeded look and subscription back for the tests that follow.
            using var http = ServerAs("100001");
            (await http.PutAsJsonAsync($"/api/v1.0/currentUser/configurations/{seeded["id"]}", seeded)).EnsureSuccessStatusCode();
            (await http.PutAsJsonAsync("/api/v1.0/currentUser/subscriptions/s-100001-2", new { id = "s-100001-2", userId = "100001", notificationSubCategoryId = "sub-scheduling", isActive = true, isHighPriority = false, sound = "notification" })).EnsureSuccessStatusCode();
        }
    }

    [Fact]
    public async Task AuthenticationSettings_SaveTypeDelayAndPin_ThenANewPinAlone()
    {
        var (_, view) = await LaunchAsync();
        await SignInAsync(view, "100002", "Inbox#2025");
        var appLock = view.Services.GetRequiredService<ApplicationAuthorizationViewModel>();
        using var context = PagesOf(view);

        var page = context.Render<AuthenticationSettingsPage>();
        // The second checkbox picks the PIN type and the second radio button the seven-minute
        // delay. Both PIN inputs must match before Save is enabled.
        page.FindAll("input[type=checkbox]")[1].Change(true);
        page.Find("#pin-code-input").Input("1234");
        page.Find("#pin-code-confirmation-input").Input("1234");
        page.FindAll("input[type=radio]")[1].Click();
        // Save loses its disabled attribute only once the form is valid, and the page updates
        // asynchronously, so the test waits for it.
        page.WaitForState(() => !page.Find("#save-button").HasAttribute("disabled"), TimeSpan.FromSeconds(5));
        await page.Find("#save-button").ClickAsync(new());

        // Only the hash of the PIN is stored.
        Assert.Equal((AuthenticationType.PinCode, AuthenticationCheckDelay.SevenMinutes, HashHelper.ComputeHash("1234")),
            (appLock.Options.Type, appLock.Options.Delay, appLock.Options.PinCodeHash));
        Assert.True(view.Services.GetRequiredService<IPreferencesService>().IsPinCodeEnabled);
        // After saving, the page goes back through a history.back JS call, which loose interop
        // records.
        Assert.Contains("history.back", context.JSInterop.Invocations.Select(call => call.Identifier));

        // The PIN changed, type and delay kept.
        page = context.Render<AuthenticationSettingsPage>();
        // Only the PIN inputs are filled, so the type and delay must come from the saved options.
        page.Find("#pin-code-input").Input("4321");
        page.Find("#pin-code-confirmation-input").Input("4321");
        page.WaitForState(() => !page.Find("#save-button").HasAttribute("disabled"), TimeSpan.FromSeconds(5));
        await page.Find("#save-button").ClickAsync(new());
        Assert.Equal((AuthenticationType.PinCode, AuthenticationCheckDelay.SevenMinutes, HashHelper.ComputeHash("4321")),
            (appLock.Options.Type, appLock.Options.Delay, appLock.Options.PinCodeHash));
    }

    [Fact]
    public async Task AppLock_PinAskedOnResumeAfterTheDelay_WrongPinsCountDown_TheLastSignsOut()
    {
        var (device, view) = await LaunchAsync();
        await SignInAsync(view, "100002", "Inbox#2025");
        var appLock = view.Services.GetRequiredService<ApplicationAuthorizationViewModel>();
        // Sets a five-minute delay with PIN 1234.
        await appLock.SetAuthorizationOptionsAsync(AuthenticationType.PinCode, AuthenticationCheckDelay.FiveMinutes, "1234");

        // Four minutes is under the delay, so no popup appears.
        await ResumeAfterAsync(device, view, 4);
        Assert.Empty(Popup.OpenPopups.OfType<PinCodeVerificationPopup>());

        // Five minutes exactly triggers the check, so the delay bound is inclusive.
        await ResumeAfterAsync(device, view, 5);
        // One wrong PIN leaves 4 of the 5 attempts. The right one then closes the popup and resets
        // the count to 5.
        Assert.Equal("You have 4 attempts left, after that you will be logged out", await EnterPinAsync("0000"));
        Assert.Null(await EnterPinAsync("1234"));
        Assert.Equal(5, appLock.Options.RemainingLoginAttempts);

        await ResumeAfterAsync(device, view, 10);
        // The next four wrong PINs report 4, 3, 2 and 1 attempts left. Matching on "attempt" lets
        // the singular for 1 pass too.
        for (int left = 4; left > 0; left--)
        {
            Assert.Contains($"You have {left} attempt", await EnterPinAsync("0000"));
        }
        // The fifth wrong PIN shows no message and signs the user out.
        Assert.Null(await EnterPinAsync("0000"));

        var navigation = view.Services.GetRequiredService<NavigationManager>();
        await UntilAsync(() => navigation.Uri.EndsWith("/login"));
        // Sign-out clears the lock options and the stored account.
        Assert.Null(appLock.Options);
        Assert.Null(await view.Services.GetRequiredService<IUserAccountService>().GetUserAccountAsync());

        // Signed in again, the user is sent to the authentication settings for a new lock.
        Assert.Equal("/auth-settings", await SignInAsync(view, "100002", "Inbox#2025"));
    }

    [Fact]
    public async Task AppLock_BiometricIsAskedAgainUntilItSucceeds()
    {
        var (device, view) = await LaunchAsync();
        await SignInAsync(view, "100002", "Inbox#2025");
        var appLock = view.Services.GetRequiredService<ApplicationAuthorizationViewModel>();
        // The fingerprint device is reached through a static property, so its flags and answer are
        // reset in finally.
        var fingerprint = CrossFingerprint.Device;
        var shown = new List<bool>();
        // Records each splash-visibility message. The list itself is the recipient, so it can be
        // unregistered afterwards.
        WeakReferenceMessenger.Default.Register<BioSplashVisibilityMessage>(shown, (_, m) => shown.Add(m.IsDataVisible));
        try
        {
            // Chosen on a phone with nothing enrolled: the phone's enrolment settings open, the choice is kept.
            (fingerprint.IsBiometricEnrolled, fingerprint.HasDeviceCredential) = (false, false);
            await appLock.SetAuthorizationOptionsAsync(AuthenticationType.Biometry, AuthenticationCheckDelay.FiveMinutes, null);
            // Polls for the biometric enrolment intent started on the device.
            await UntilAsync(() => device.StartedIntents.Any(intent => intent.Action == Android.Provider.Settings.ActionBiometricEnroll));
            Assert.True(appLock.IsBiometryEnabled());

            fingerprint.IsBiometricEnrolled = true;
            fingerprint.Answer = FingerprintAuthenticationResultStatus.Canceled;
            // Not awaited, so the test can change the answer while the resume is still asking for
            // biometrics.
            _ = ResumeAfterAsync(device, view, 6);
            // After the first request the splash hides the data. The 200 ms pause checks that no
            // further message arrives while the answer stays canceled.
            await UntilAsync(() => fingerprint.LastRequest != null && shown.Count == 1);
            await Task.Delay(200);
            Assert.Equal([false], shown);
            // Once the answer is success, the next prompt shows the data.
            fingerprint.Answer = FingerprintAuthenticationResultStatus.Succeeded;
            await UntilAsync(() => shown.Count == 2);
            Assert.Equal([false, true], shown);
        }
        finally
        {
            WeakReferenceMessenger.Default.UnregisterAll(shown);
            (fingerprint.IsBiometricEnrolled, fingerprint.HasDeviceCredential, fingerprint.Answer) = (true, true, FingerprintAuthenticationResultStatus.Succeeded);
        }
    }

    [Fact]
    public async Task SignOut_ClearsAccountTokensPreferencesOfflineDbAndPushInstallation_ThenSignInWorksAgain()
    {
        var (device, view) = await LaunchAsync();
        await SignInAsync(view, "100002", "Inbox#2025");
        var preferences = view.Services.GetRequiredService<IPreferencesService>();
        var appLock = view.Services.GetRequiredService<ApplicationAuthorizationViewModel>();
        // A lock is set so the test can check that sign-out clears it.
        await appLock.SetAuthorizationOptionsAsync(AuthenticationType.PinCode, AuthenticationCheckDelay.FiveMinutes, "1234");
        string database = Path.Combine(FileSystem.AppDataDirectory, "100002_inboxOfflineData.db");
        Assert.True(File.Exists(database));
        // Waits for the push installation so the test can check that it is removed.
        await UntilAsync(() => ServerRows("Records", "installations", "100002").Any(i => i["installationId"]!.ToString() == device.AndroidId));

        // As the authorization service does when the token can't be renewed.
        WeakReferenceMessenger.Default.Send(new SignOutMessage());

        var navigation = view.Services.GetRequiredService<NavigationManager>();
        // Sign-out ends on the login page.
        await UntilAsync(() => navigation.Uri.EndsWith("/login"));
        Assert.Null(await view.Services.GetRequiredService<IUserAccountService>().GetUserAccountAsync());
        Assert.False(view.Services.GetRequiredService<IAuthorizationService>().IsLoggedIn);
        Assert.False(view.Services.GetRequiredService<IPcaWrapper>().IsLoggedIn);
        // After sign-out, logged-in is false, forceLogin is true, and the stored authentication
        // options are empty.
        Assert.Equal((false, true, ""), (preferences.IsLoggedIn, preferences.GetFromDefault("forceLogin", false), preferences.GetFromDefault("authenticationOptionsKey", "")));
        Assert.Null(appLock.Options);
        Assert.False(File.Exists(database));
        // The device's installation is gone from the server.
        Assert.DoesNotContain(ServerRows("Records", "installations", "100002"), i => i["installationId"]!.ToString() == device.AndroidId);

        // Signing in again goes to the dashboard and creates the offline database again.
        Assert.Equal("/dashboard", await SignInAsync(view, "100002", "Inbox#2025"));
        Assert.True(File.Exists(database));
    }
}
