using Android;
using Android.Host;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Tests.Server;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace DALVINOR.Inbox.Mobile.Tests.Start;

/// <summary>
/// The start as the Android host stand-in makes it (stubs/Android.Host): MainApplication, the App,
/// its window and MainPage, MainActivity, against the server stand-in.
/// </summary>
[Collection(InboxServerFixture.Collection)]
public class StartTests
{
    [Fact]
    public async Task AStartOnAnEmptyDataFolderEndsSignedOutOnTheSignInPageAndTheNextStartKeepsWhatItStored()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        AndroidDevice device = AndroidHost.Install(folder);
        // What the app's folders already hold (as a restored backup) goes with the first launch's wipe.
        Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "restored"));
        File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "restored", "inbox.db"), "old");
        File.WriteAllText(Path.Combine(FileSystem.CacheDirectory, "page.html"), "old");
        var view = await AppStart.LaunchAsync(device);

        Assert.Contains("employee-number-input", await view.RenderAsync());
        Assert.EndsWith("/login", view.Services.GetRequiredService<NavigationManager>().Uri);
        var preferences = view.Services.GetRequiredService<IPreferencesService>();
        Assert.False(preferences.IsLoggedIn);
        Assert.Null(await view.Services.GetRequiredService<IUserAccountService>().GetUserAccountAsync());
        Assert.Empty(Directory.GetFiles(FileSystem.AppDataDirectory, "*", SearchOption.AllDirectories));
        Assert.Empty(Directory.GetFiles(FileSystem.CacheDirectory, "*", SearchOption.AllDirectories));

        // Sent to the background, the App stores when it was closed (the app lock counts from it).
        await device.MoveToBackgroundAsync();
        var closed = preferences.GetFromDefault("lastTimeApplicationWasClosed", DateTime.MinValue);
        Assert.NotEqual(DateTime.MinValue, closed);

        // The app started again on the same phone: the first launch's wipe does not run again.
        view = await AppStart.LaunchAsync(AndroidHost.Install(folder));
        Assert.Contains("employee-number-input", await view.RenderAsync());
        Assert.Equal(closed, view.Services.GetRequiredService<IPreferencesService>().GetFromDefault("lastTimeApplicationWasClosed", DateTime.MinValue));
    }
}
