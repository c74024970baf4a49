/*
 * Runs on every Blazor location change. It refreshes the server environment from preferences, sets
 * the nav menu mode, moves feature tooltips along, cancels navigation to the page already shown,
 * and updates the page name, sidebar selection and status bar. The environment, menu and tooltip
 * steps come before the same-page check, so they run even when navigation is then cancelled. If
 * any modal page is open, the page name and status bar are left as they are.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interceptors
{
    public class NavigationInterceptor : IInterceptor
    {
        private readonly NavigationManager _navigationManager;
        private readonly MainLayoutViewModel _mainLayoutViewModel;
        private readonly IPreferencesService _preferencesService;
        private readonly IConfigurationManager _configManager;
        private readonly FeaturePopupsViewModel _featurePopupsViewModel;

        /// <summary>
        /// Matched by substring against the target's absolute path, so any path containing one of
        /// these segments (for example /res/123) gets a back button.
        /// </summary>
        private List<string> _pagesWithBackButton = new List<string>
        {
            "/application-settings",
            "/application-theme",
            "/application-text-size",
            "/sabre",
            "/res",
            "/auth-settings"
        };

        public NavigationInterceptor(NavigationManager navigationManager, MainLayoutViewModel mainLayoutViewModel, IPreferencesService preferencesService, IConfigurationManager configManager, FeaturePopupsViewModel featurePopupsViewModel)
        {
            _navigationManager = navigationManager;
            _mainLayoutViewModel = mainLayoutViewModel;
            _preferencesService = preferencesService;
            _configManager = configManager;
            _featurePopupsViewModel = featurePopupsViewModel;
        }

        public async ValueTask Intercept(LocationChangingContext context)
        {
            // Runs first, so ServerContext reflects the current environment preference whatever
            // happens to this navigation.
            InitLatestSelectedEnvirinmentVariables();

            // Targets containing /notification-list, /dalvinor-website-external-links or /login
            // collapse the nav menu; all others expand it in back-button or normal mode.
            if (IsNavigationExpanded(context.TargetLocation))
            {
                _mainLayoutViewModel.CollapseNavMenu();
            }
            else
            {
                _mainLayoutViewModel.ExpandNavMenu(UseBackButton(context), NoUseSettingsAndInboxButtons(context));
            }

            // When a popup was last opened for a different page route than the target, the next
            // tooltip for the target page is shown, and the rest of this method waits for it.
            if (_featurePopupsViewModel.LastOpenedPopup != null)
            {
                var isNextTooltipAvailable = _featurePopupsViewModel.LastOpenedPopup?.PageRoute != context.TargetLocation;
                if (isNextTooltipAvailable)
                {
                    await _featurePopupsViewModel.ShowNextTooltipForCurrentPageAsync(context.TargetLocation);
                }
            }


            // Navigating to the URI already shown is cancelled, and the return skips the page-name
            // and status-bar updates.
            if (_navigationManager.ToAbsoluteUri(context.TargetLocation).AbsoluteUri == _navigationManager.Uri)
            {
                context.PreventNavigation();

                return;
            }

            // When any modal page is on the MAUI navigation stack, the method stops here without
            // cancelling the navigation.
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                return;
            }

            // The dashboard gets fixed handling: its name, its sidebar entry and the website nav
            // bar background.
            if (context.TargetLocation == _navigationManager.ToAbsoluteUri("/dashboard").AbsoluteUri)
            {
                _mainLayoutViewModel.CurrentPageName = "Dashboard";
                _mainLayoutViewModel.SelectMenuItemForSidebarInWebView("Dashboard");
                WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(isWebsiteNavBarBackground: true));
            }
            else if (!context.TargetLocation.StartsWith("mailto:")
                     && !context.TargetLocation.StartsWith("/dalvinor-website-external-links"))
            {
                // If the route has no registered name, nothing below changes.
                var currentPageName = ApplicationRoutes.GetNameByRoute(context.TargetLocation);

                if (!string.IsNullOrEmpty(currentPageName))
                {
                    _mainLayoutViewModel.CurrentPageName = currentPageName;
                    _mainLayoutViewModel.SelectMenuItemForSidebarInWebView(currentPageName);
                    // The nav bar background is used unless the page is in back-button-only mode
                    // or is named "Welcome"; for example /application-theme gives false and
                    // /application-settings gives true.
                    WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(isWebsiteNavBarBackground: !NoUseSettingsAndInboxButtons(context) && currentPageName != "Welcome"));
                }
            }
        }

        /// <summary>
        /// Resolves the target to an absolute URI and checks only its path, so query strings do not
        /// affect the match.
        /// </summary>
        private bool UseBackButton(LocationChangingContext context)
        {
            foreach (var pageRedirectPage in _pagesWithBackButton)
            {
                if (_navigationManager.ToAbsoluteUri(context.TargetLocation).AbsolutePath.Contains(pageRedirectPage))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for back-button pages other than /application-settings, which keeps both the back
        /// button and the settings and inbox buttons.
        /// </summary>
        private bool NoUseSettingsAndInboxButtons(LocationChangingContext context)
        {
            return UseBackButton(context)
                   && !context.TargetLocation.Contains("/application-settings");
        }

        private void InitLatestSelectedEnvirinmentVariables()
        {
            // Rebuilds the configuration from preferences on every navigation rather than caching
            // it.
            var latestEnvConfiguration = EnvironmentConfiguration.CreateEnvironmentConfig(_preferencesService);
            _configManager.ServerContext.SetCurrentServices(latestEnvConfiguration);
        }

        /// <summary>
        /// Checks the whole target string, query included, by substring.
        /// </summary>
        private bool IsNavigationExpanded(string targetLocation)
        {
            return targetLocation.Contains("/notification-list")
                   || targetLocation.Contains("/dalvinor-website-external-links")
                   || targetLocation.Contains("/login");
        }
    }
}
