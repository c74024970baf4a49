/*
 * Checks that every service type the app's own two registration extensions add can be resolved
 * from the container the started Android application builds. Two fresh builders' service lists are
 * compared to isolate those types, then each is resolved in one scope on the main thread, and
 * failures are collected so one run reports them all.
 */
using Android;
using DALVINOR.Inbox.Mobile.Tests.Server;
using DALVINOR.Inbox.Mobile.UI;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Hosting;
using MudBlazor.Services;

namespace DALVINOR.Inbox.Mobile.Tests.UI;

[Collection(InboxServerFixture.Collection)]
public class AppContainerTests
{
    [Fact]
    public async Task TheAppsContainerResolvesEveryServiceAndViewModelItRegisters()
    {
        AndroidHost.Install(Directory.CreateTempSubdirectory().FullName);
        // What the app's two extensions register, without MAUI's, MudBlazor's and BlazorWebView's own.
        var others = MauiApp.CreateBuilder().Services.AddMudServices().AddMauiBlazorWebView()
            .Select(descriptor => descriptor.ServiceType).ToHashSet();
        // Generic type definitions are dropped because they cannot be resolved directly, and
        // Distinct keeps a type registered twice from being checked twice.
        var registered = MauiApp.CreateBuilder().ConfigureServices().ConfigureViewModels().Services
            .Select(descriptor => descriptor.ServiceType)
            .Where(type => !type.IsGenericTypeDefinition && !others.Contains(type))
            .Distinct()
            .ToList();
        Assert.Contains(typeof(MainLayoutViewModel), registered);

        var failures = await MainThread.InvokeOnMainThreadAsync(() =>
        {
            var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            using var scope = application.Services.CreateScope();
            var failed = new List<string>();
            foreach (var type in registered)
            {
                try
                {
                    Assert.NotNull(scope.ServiceProvider.GetRequiredService(type));
                }
                catch (Exception ex)
                {
                    // The base exception's message names the innermost cause, such as a
                    // constructor dependency with no registration, instead of the outer wrapper.
                    failed.Add($"{type.Name}: {ex.GetBaseException().Message}");
                }
            }
            return failed;
        });

        Assert.Empty(failures);
    }
}
