// Stand-in for the Android host program: what a phone does when the app's icon is tapped.
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace Android.Host;

public static class AppStart
{
    /// <summary>
    /// Taps the app's icon on the device: it creates MainApplication, whose CreateMauiApp is
    /// MauiProgram.CreateMauiApp() (the App and its MainPage), then the launcher activity,
    /// MainActivity (the App's window, OnCreate, OnStart, OnPostCreate, OnResume); then the
    /// BlazorWebView of the window's page starts, as the web view does once shown. Completes when
    /// the app's own start-up work is done, or waits for the user (a popup is open, as the app
    /// lock's PIN), and gives that web view. A new process starts with an empty messenger.
    /// </summary>
    public static async Task<BlazorWebView> LaunchAsync(AndroidDevice device)
    {
        var earlierPopups = Popup.OpenPopups.ToList();
        if (device.CurrentActivity == null)
        {
            // A new process of the app: its process-wide messenger has no recipients yet (those of
            // an app started before in this host belong to a process that has ended).
            WeakReferenceMessenger.Default.Reset();
        }

        await device.LaunchAsync();
        var view = await MainThread.InvokeOnMainThreadAsync(() => (BlazorWebView)((ContentPage)Application.Current.Windows[0].Page).Content);
        await view.StartAsync();
        while (!device.IsIdle && !Popup.OpenPopups.Except(earlierPopups).Any())
        {
            await Task.Delay(50);
        }

        return view;
    }
}
