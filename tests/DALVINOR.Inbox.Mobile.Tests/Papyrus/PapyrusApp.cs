using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Android;
using Android.Host;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Papyrus;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.Tests.Sync;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;

namespace DALVINOR.Inbox.Mobile.Tests.Papyrus;

/// <summary>
/// The stand-in phone for the Papyrus tests, with the app started as the host starts it (the
/// application whose resources the theme reads, with its handler, and the window that Papyrus's
/// page is shown in), and two more documents on the server: one at the top of the library and one
/// two folders deep.
/// </summary>
public sealed class PapyrusDevice : IAsyncLifetime
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), $"papyrus-device-{Guid.NewGuid():N}");

    public AndroidDevice Device { get; private set; }

    public async Task InitializeAsync()
    {
        Device = AndroidHost.Install(_folder);
        await AppStart.LaunchAsync(Device);
        using var admin = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("INBOX_SERVER_URL")) };
        admin.DefaultRequestHeaders.Authorization = new("Bearer", InboxServerFixture.TokenFor("100001", "areed"));
        var content = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "documents/Contract/pay-rates.pdf")));
        foreach (var (name, folder, modified) in new[] { ("Crew Handbook", "", "2025-07-01"), ("Bulletin 23-07", "Safety/Archive/", "2023-07-15") })
        {
            (await admin.PostAsJsonAsync("/admin/documents", new JsonObject { ["name"] = name, ["title"] = name, ["lastModified"] = modified, ["content"] = content,
                ["path"] = $"/sitecore/media library/Contoso/Member/Committee/{folder}{name}" })).EnsureSuccessStatusCode();
        }
    }

    public Task DisposeAsync()
    {
        // Best effort: downloads the tests left running may still be writing there.
        try
        {
            Directory.Delete(_folder, true);
        }
        catch (IOException)
        {
        }
        return Task.CompletedTask;
    }
}

/// <summary>
/// The Papyrus part as the app builds it (ConfigurePapyrusApplication on a MauiApp), with the
/// services that the UI part registers given here: the signed-in user and its token from the
/// server stand-in, the device's network state, the Production environment (INBOX_SERVER_URL
/// points it at the stand-in) and a logger that keeps what it is told.
/// </summary>
public sealed class PapyrusApp
{
    private PapyrusApp(string userId)
    {
        UserId = userId;
        var environment = Fake<IServerConfiguration>.Create(new() { ["get_Current"] = _ => new EnvironmentConfiguration(EnvironmentType.Production) });
        var builder = MauiApp.CreateBuilder().ConfigurePapyrusApplication();
        builder.Services.AddSingleton(Log);
        builder.Services.AddSingleton(Fake<IPreferencesService>.Create(new() { ["get_LoggedInUserId"] = _ => UserId }));
        builder.Services.AddSingleton(Fake<IAuthorizationService>.Create(new() { ["GetTokenInfo"] = _ => Task.FromResult(new AccessTokenInfo { AccessToken = InboxServerFixture.TokenFor(UserId, UserId) }) }));
        builder.Services.AddSingleton(Fake<IInternetStateProvider>.Create(new() { ["get_IsOnline"] = _ => Connectivity.Current.NetworkAccess == NetworkAccess.Internet }));
        builder.Services.AddSingleton(Fake<IConfigurationManager>.Create(new() { ["get_ServerContext"] = _ => environment }));
        builder.Services.AddSingleton<IPapyrusHttpClientProvider>(new PapyrusHttpClientProvider(new HttpClient()));
        builder.Services.AddSingleton(Fake<IControlsService>.Create());
        Services = builder.Build().Services;
    }

    public string UserId { get; set; }

    public ILogger Log { get; } = Fake<ILogger>.Create();

    public IServiceProvider Services { get; }

    public IPapyrusService Papyrus => Services.GetRequiredService<IPapyrusService>();

    /// <summary>Starts Papyrus for the user as the dashboard does, with the device on or off line.</summary>
    public static async Task<PapyrusApp> SignInAsync(PapyrusDevice device, string userId, bool online = true)
    {
        var app = new PapyrusApp(userId);
        device.Device.SetOnline(online);
        await Ui(() => app.Papyrus.InitializeServiceAsync(() => Task.FromResult(true)));
        return app;
    }

    /// <summary>Opens the Papyrus page as the flyout does, shown in the app's window, and waits for its list.</summary>
    public async Task<DocumentsListViewModel> OpenAsync()
    {
        var page = await MainThread.InvokeOnMainThreadAsync(() => Papyrus.GetMainPapyrusPage(null));
        await Ui(() => Application.Current.Windows[0].Page.Navigation.PushModalAsync(page));
        var list = (DocumentsListViewModel)page.CurrentPage.BindingContext;
        await Until(() => !list.IsLoading && list.DocumentListItems.Any());
        return list;
    }

    public async Task<DocumentViewModel> Document(string title) => (await Papyrus.GetDocumentViewModels(false)).Single(x => x.Title == title);

    /// <summary>
    /// Signs out as the app's clean-up does (which also ends the download queue's workers), and
    /// checks that no part of Papyrus logged an error (each of its catch blocks logs what it catches).
    /// </summary>
    public async Task SignOutAsync()
    {
        await Papyrus.LogoutAsync();
        await Ui(async () =>
        {
            while (Application.Current.Windows[0].Page.Navigation.ModalStack.Count > 0)
            {
                await Application.Current.Windows[0].Page.Navigation.PopModalAsync();
            }
        });
        var errors = Fake<ILogger>.Of(Log).Calls.ToList().Where(call => call.Name == nameof(ILogger.LogError)).Select(call => string.Join(" | ", call.Args)).ToList();
        Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
    }

    public static Task Ui(Action action) => MainThread.InvokeOnMainThreadAsync(action);

    public static Task Ui(Func<Task> action) => MainThread.InvokeOnMainThreadAsync(action);

    public static Task Until(Func<bool> condition, string what = "the condition") => Until(() => MainThread.InvokeOnMainThreadAsync(condition), what);

    public static async Task Until(Func<Task<bool>> condition, string what = "the condition")
    {
        for (var waited = 0; !await condition(); waited += 50)
        {
            Assert.True(waited < 20000, $"Timed out waiting for {what}.");
            await Task.Delay(50);
        }
    }
}
