/*
 * Runs on every Blazor location change and cancels or redirects navigation based on the
 * "forceLogin" preference. When login is required, any target outside the allowed list is
 * cancelled, the nav menu is collapsed and the app is sent to /login. When login is not required,
 * navigating to /login is blocked, and so is navigating from the dashboard to the login or wizard
 * routes. Leaving /auth-settings for /login sends the app to /dashboard instead.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interceptors
{
    public class AuthInterceptor : IInterceptor
    {
        private readonly IPreferencesService _preferencesService;
        private readonly NavigationManager _navigationManager;
        private readonly MainLayoutViewModel _mainLayoutViewModel;
        /// <summary>
        /// Targets that stay reachable while the forceLogin preference is set.
        /// </summary>
        private readonly string[] _availableRoutesForUnauthorizedUser = { "/", "/login" };
        /// <summary>
        /// Routes blocked when the current page is the dashboard and login is not required.
        /// </summary>
        private readonly string[] _forbiddenRoutesForAuthorizedUser = { "/login", "/wizard", ApplicationRoutes.WIZARD_WELCOME, ApplicationRoutes.WIZARD_PREFERENCES, ApplicationRoutes.WIZARD_NOTITIFCATION_SETTINGS, ApplicationRoutes.WIZARD_AUTHENTICATION_SETTINGS };

        public AuthInterceptor(IPreferencesService preferencesService, NavigationManager navigationManager, MainLayoutViewModel mainLayoutViewModel)
        {
            _preferencesService = preferencesService;
            _navigationManager = navigationManager;
            _mainLayoutViewModel = mainLayoutViewModel;
        }

        public ValueTask Intercept(LocationChangingContext context)
        {
            var isLoginRequired = _preferencesService.GetFromDefault("forceLogin", false);
            // This branch does not return, so the checks below still run after the redirect.
            if (isLoginRequired && !_availableRoutesForUnauthorizedUser.Contains(context.TargetLocation))
            {
                context.PreventNavigation();
                _mainLayoutViewModel.CollapseNavMenu();
                _navigationManager.NavigateTo("/login");
            }

            // Turns the relative routes into absolute URIs so they can be compared with
            // TargetLocation and NavigationManager.Uri.
            var forbiddenRoutesForAuthorizedUser = _forbiddenRoutesForAuthorizedUser.Select(r => _navigationManager.ToAbsoluteUri(r).AbsoluteUri).ToList();

            // Applies only when the current page is /auth-settings and the target is /login; the
            // redirect goes to /dashboard.
            if (context.TargetLocation == _navigationManager.ToAbsoluteUri("/login").AbsoluteUri
                && _navigationManager.Uri == _navigationManager.ToAbsoluteUri("/auth-settings").AbsoluteUri)
            {
                _navigationManager.NavigateTo("/dashboard");
            }

            // When login is not required, any navigation to /login is cancelled.
            var isLoginRequiredLocation = !isLoginRequired && context.TargetLocation == _navigationManager.ToAbsoluteUri("/login").AbsoluteUri;

            var isDashboardLocation = _navigationManager.Uri == _navigationManager.ToAbsoluteUri("/dashboard").AbsoluteUri
                                      && !isLoginRequired
                                      && forbiddenRoutesForAuthorizedUser.Contains(context.TargetLocation);

            if (isLoginRequiredLocation || isDashboardLocation)
            {
                context.PreventNavigation();
            }

            // All the work above is synchronous, so an already completed ValueTask is returned.
            return ValueTask.CompletedTask;
        }
    }
}
