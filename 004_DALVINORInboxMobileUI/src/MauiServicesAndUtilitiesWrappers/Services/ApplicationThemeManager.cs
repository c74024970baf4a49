/*
 * Picks a MudBlazor theme from a user configuration's font size, and aligns the stored light/dark
 * setting with the device's current theme. The theme pick is a plain lookup with no side effects.
 * The device sync loads the configuration from local storage, overwrites its Theme and IsDark
 * fields from the device theme, and saves it back through the same configuration service, so the
 * load must come before the save.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Constants.CustomThemeDetails;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using Microsoft.Maui.ApplicationModel;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services
{
    public class ApplicationThemeManager : IApplicationThemeManager
    {
        private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
        private readonly IUserConfigurationService _applicationConfigurationService;

        public ApplicationThemeManager(IMainPageNavigationWrapper mainPageNavigationWrapper, IUserConfigurationService applicationConfigurationService)
        {
            _mainPageNavigationWrapper = mainPageNavigationWrapper;
            _applicationConfigurationService = applicationConfigurationService;
        }

        public MudTheme GetThemeFromConfiguration(UserConfiguration userConfiguration)
        {
            // Small and Large each get their own theme, and Medium or any other value falls back
            // to the default theme.
            return userConfiguration.FontSize switch
            {
                ApplicationFontSizes.Small => CustomTheme.SmallFontsTheme,
                ApplicationFontSizes.Large => CustomTheme.LargeFontsTheme,
                _ => CustomTheme.DefaultTheme,
            };
        }

        public void SetAppThemeToDeviceTheme()
        {
            UserConfiguration? userConfiguration = _applicationConfigurationService.GetConfigurationFromLocalStore();
            AppTheme appTheme = _mainPageNavigationWrapper.GetCurrentDeviceTheme();
            // Theme becomes Dark for every device value other than Light, while IsDark on the next
            // line is set only on an exact Dark match.
            userConfiguration.Theme = appTheme == AppTheme.Light ? ApplicationTheme.Light : ApplicationTheme.Dark;
            userConfiguration.IsDark = appTheme == AppTheme.Dark;

            _applicationConfigurationService.SetConfigurationToLocalStore(userConfiguration);
        }
    }
}
