using Android;
using Bunit;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Pages.Login;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.Tests.UI;

/// <summary>
/// Every route rendered inside MainLayout through the BlazorWebView (as MainPage declares it),
/// with the app's container, signed in through the app's own view model against the server
/// stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class RoutesTests
{
    /// <summary>
    /// The app as MainApplication starts it, and the BlazorWebView of the App's MainPage started
    /// over the app's services.
    /// </summary>
    private static async Task<BlazorWebView> StartAsync()
    {
        AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        var page = await MainThread.InvokeOnMainThreadAsync(() =>
        {
            var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            // As MainActivity's first launch does: sign-in is required.
            application.Services.GetRequiredService<IPreferencesService>().SetToDefault("forceLogin", true);
            return (MainPage)((App)application.Application).MainPage;
        });
        var view = (BlazorWebView)page.Content;
        await view.StartAsync();
        return view;
    }

    [Fact]
    public async Task EveryRouteRendersItsPageInsideTheLayout()
    {
        var view = await StartAsync();

        // The start renders "/", which sends a signed-out user to the sign-in page.
        string html = await view.RenderAsync();
        Assert.Contains("employee-number-input", html);

        string route = await MainThread.InvokeOnMainThreadAsync(() =>
            view.Services.GetRequiredService<AuthorizationViewModel>().Authorize("100002", "Inbox#2025"));
        Assert.Equal("/dashboard", route);

        (string Route, string[] Content)[] pages =
        [
            ("/login", ["Sign in", "forgot-password-link"]),
            ("/dashboard", ["Inbox", "Sentinel Admin"]),
            ("/notification-list", ["Welcome to the Inbox", "Clear Filters"]),
            ("/notification-list/n-100002-1", ["Union News", "Your notifications arrive here."]),
            ("/application-settings", ["Allow push notifications", "Text and icon sizes"]),
            ("/application-theme", ["Select the theme you want"]),
            ("/application-text-size", ["Select the text and icon sizes"]),
            ("/auth-settings", ["Select your desired authentication type", "Confirm PIN"]),
            ("/wizard/1", ["Welcome to the NEW DALVINOR Pilot Application!"]),
            ("/profile", ["Jordan Kim", "DFW"]),
            ("/about", ["Current app version", "2.10.0"]),
            ("/faq", ["How do I customize the dashboard?"]),
            ("/sabre", ["Add the Sabre password"]),
            ("/res", ["Add the RES password"]),
            ("/dalvinor-website-external-links", ["DALVINOR Website", "Papyrus"])
        ];
        var layout = view.Services.GetRequiredService<MainLayoutViewModel>();
        foreach (var (path, content) in pages)
        {
            // The side menu names the page it opens (MainLayout.MenuItemClickedAsync); the links page lists that item's group.
            layout.CurrentPageName = ApplicationRoutes.GetNameByRoute(path);
            html = await view.RenderAsync(path);
            // A page may show its data after its first render (the inbox pulls first): render again.
            for (int tries = 0; tries < 50 && !content.All(html.Contains); tries++)
            {
                await Task.Delay(200);
                html = await view.RenderAsync();
            }
            Assert.Contains("side-menu", html);
            foreach (string text in content)
            {
                Assert.True(html.Contains(text), $"{path} shows no \"{text}\":\n{html}");
            }
        }
    }

    [Fact]
    public async Task SigningInWithoutAnEmployeeNumberShowsTheErrorAndStaysOnTheSignInPage()
    {
        var view = await StartAsync();
        await view.RenderAsync();
        using var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddFallbackServiceProvider(view.Services);
        var page = context.Render(builder =>
        {
            builder.OpenComponent<MudSnackbarProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<Login>(1);
            builder.CloseComponent();
        });

        page.Find("#password-input").Input("Inbox#2025");
        await page.Find("#sign-in-button").ClickAsync(new());

        page.WaitForAssertion(() => Assert.Contains("Something went wrong, please try again later.", page.Markup), TimeSpan.FromSeconds(30));
        Assert.Contains("employee-number-input", page.Markup);
    }
}
