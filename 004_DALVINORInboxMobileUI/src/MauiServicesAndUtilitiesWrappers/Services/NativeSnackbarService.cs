/*
 * Shows toolkit snackbars in an error style and a success style, each lasting five seconds, with
 * system fonts of size 16 and rounded corners. GetUserConfiguration reads the saved preferences
 * JSON on every call, so a theme change applies to the next snackbar.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;
using Newtonsoft.Json;
using Font = Microsoft.Maui.Font;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class NativeSnackbarService : INativeSnackbarService
{
    private readonly IPreferencesService _preferencesService;

    public NativeSnackbarService(IPreferencesService preferencesService)
    {
        _preferencesService = preferencesService;
    }

    public async Task ShowSnackbarAsync(string message)
    {
        var userConfiguration = GetUserConfiguration();
        var cts = new CancellationTokenSource();
        const double fontSize = 16;

        var snackbarOptions = new SnackbarOptions
        {
            BackgroundColor = Color.FromRgba(userConfiguration.IsDark
                ? "#F88A82"
                : "#CF392E"),
            TextColor = Colors.White,
            CornerRadius = new CornerRadius(10),
            Font = Font.SystemFontOfSize(fontSize),
            ActionButtonTextColor = Colors.White,
            ActionButtonFont = Font.SystemFontOfSize(fontSize)
        };

        // The action button shows this "x" label, and no action delegate is supplied.
        const string text = "x";
        var duration = TimeSpan.FromSeconds(5);

        var snackbar = Snackbar.Make(message,
            actionButtonText: text, duration: duration, visualOptions: snackbarOptions);

        await snackbar.Show();
    }

    /// <summary>
    /// Callers may pass their own action label and delegate; otherwise the label is "x" and the
    /// action is null. The text colours match in both themes, so only the background follows
    /// IsDark.
    /// </summary>
    public async Task ShowSuccessSnackbarAsync(string message, string actionText = "x", Action action = null!)
    {
        var userConfiguration = GetUserConfiguration();

        const double fontSize = 16;

        var snackbarOptions = new SnackbarOptions
        {
            BackgroundColor = Color.FromRgba(userConfiguration.IsDark
                ? "#E5EEDD"
                : "#DBE8CF"),
            TextColor = Color.FromRgba(userConfiguration.IsDark
                ? "#496F27"
                : "#496F27"),
            CornerRadius = new CornerRadius(10),
            Font = Font.SystemFontOfSize(fontSize),
            ActionButtonTextColor = Color.FromRgba(userConfiguration.IsDark
                ? "#496F27"
                : "#496F27"),
            ActionButtonFont = Font.SystemFontOfSize(fontSize)
        };

        var duration = TimeSpan.FromSeconds(5);

        var snackbar = Snackbar.Make(message, actionButtonText: actionText,
            action: action, duration: duration, visualOptions: snackbarOptions);

        await snackbar.Show();
    }

    private UserConfiguration GetUserConfiguration()
    {
        // With no stored preferences, a default JSON with IsDark false is used, so snackbars fall
        // back to the light colours. Malformed stored JSON makes DeserializeObject throw out of
        // both show methods.
        var userConfigurationJson = _preferencesService.GetFromDefault("applicationPreferences",
            "{\"IsDark\":false,\"FontSize\":1,\"PushNotificationSettings\":1,\"LoggedInFromSentinel\":false,\"LoggedInFromDalvinorMobile\":false,\"LoggedInFromCommuteInfo\":false}");
        var userConfiguration = JsonConvert.DeserializeObject<UserConfiguration>(userConfigurationJson)!;
        return userConfiguration;
    }
}
