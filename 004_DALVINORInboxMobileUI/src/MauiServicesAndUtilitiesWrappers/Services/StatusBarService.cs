/*
 * Sets the status-bar colour for a page and picks light or dark status-bar content to match. It
 * reads the shared main-layout view model to compare the colour with the external-links navigation
 * bar background and to check the dark theme setting.
 */
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Core.Platform;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;

public class StatusBarService : IStatusBarService
{
    private MainLayoutViewModel _mainLayoutViewModel;
    public StatusBarService(MainLayoutViewModel mainLayoutViewModel)
    {
        this._mainLayoutViewModel = mainLayoutViewModel;
    }

    public void SetStatusBarStyle(ContentPage page, Color color)
    {
        // Runs through the page's dispatcher so the platform status-bar calls happen on that
        // page's UI thread.
        page.Dispatcher.Dispatch(() =>
        {
            StatusBar.SetColor(color);
            StatusBar.SetStyle(GetStatusBarStyle(color));
        });
    }

    /// <summary>
    /// With the external-links bar colour in light theme, non-Android platforms get LightContent
    /// and Android gets DarkContent. Any other colour, or the dark theme, swaps the two.
    /// </summary>
    private CommunityToolkit.Maui.Core.StatusBarStyle GetStatusBarStyle(Color color)
    {
        if(color == _mainLayoutViewModel.ExternalLinksNavBarBackground && !_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
        {
            if(DeviceInfo.Current.Platform != DevicePlatform.Android)
                return CommunityToolkit.Maui.Core.StatusBarStyle.LightContent;
            else
                return CommunityToolkit.Maui.Core.StatusBarStyle.DarkContent;
        }
        else
        {
            if(DeviceInfo.Current.Platform != DevicePlatform.Android)
                return CommunityToolkit.Maui.Core.StatusBarStyle.DarkContent;
            else
                return CommunityToolkit.Maui.Core.StatusBarStyle.LightContent;
        }
    }
}
