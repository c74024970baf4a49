/*
 * Builds a MudBlazor theme from a user configuration, or aligns the app theme with the device's.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;

public interface IApplicationThemeManager
{
    MudTheme GetThemeFromConfiguration(UserConfiguration userConfiguration);
    void SetAppThemeToDeviceTheme();
}
