/*
 * Builds the sidebar's pages by requested type and hands each one the shared services and view
 * models it needs. ConstructPage first returns any page already cached for the route. Otherwise it
 * adds offline-capable applications to a JSON name list kept in preferences, builds the page, and
 * caches it only for offline-mode routes or routes shown on the dashboard.
 * IsOffLinePageAndAlreadyLoaded reads that same preference list, or the Papyrus metadata cache, to
 * tell whether an offline route was opened before.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.ContactList;
using DALVINOR.Inbox.Mobile.UI.Pages.ReportsAndDebriefs;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using Microsoft.Extensions.DependencyInjection;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Factories
{
    /// <summary>
    /// Factory for creating Pages from the MAUI Sidebar routes.
    /// </summary>
    public class WebsiteExternalLinksPagesFactory : IWebsiteExternalLinksPagesFactory
    {
        private readonly MainLayoutViewModel _viewModel;
        private readonly IUserAccountService _userAccountService;
        private readonly IAuthorizationService _authorizationService;
        /// <summary>
        /// Maps route URL to the built page. Entries are only added by ConstructPage and only
        /// removed by ClearCache, so a cached route gets the same Page instance until then.
        /// </summary>
        private readonly Dictionary<string, Page> _pagesCache = new();
        private readonly IInternetStateProvider _internetState;
        private readonly WebsiteExternalLinksViewModel _websiteExternalLinksViewModel;
        private readonly ILogger _logger;
        private readonly IContactListPageService _contactListPageService;
        private readonly IPapyrusService _papyrusService;
        private readonly IPreferencesService _preferencesService;
        private readonly IMainPageNavigationWrapper _mainPageNavigation;
        private readonly IWebViewNavigationService _webViewNavigationService;
        private readonly IStatusBarService _statusBarService;
        private readonly RESCredsViewModel _resCredsViewModel;
        private readonly IPopupWrapper _popupWrapper;
        private readonly ICookieManagerService _cookieManagerService;
        private readonly INativePopupService _nativePopupService;
        private readonly SabreCredsViewModel _sabreCredsViewModel;
        private readonly IServiceProvider _serviceProvider;
        private readonly IFileSaverService _fileSaverService;

        /// <summary>
        /// Most dependencies are kept only to be forwarded to page constructors. The factory itself
        /// directly uses the main view model, preferences, the Papyrus service and the service
        /// provider.
        /// </summary>
        public WebsiteExternalLinksPagesFactory(MainLayoutViewModel viewModel, IUserAccountService userAccountService,
            IAuthorizationService authorizationService, ILogger logger,
            IContactListPageService contactListPageService, IPapyrusService papyrusService,
            IInternetStateProvider internetState,
            WebsiteExternalLinksViewModel websiteExternalLinksViewModel,
            IPreferencesService preferencesService, IMainPageNavigationWrapper mainPageNavigation,
            IWebViewNavigationService webViewNavigationService, IStatusBarService statusBarService,
            RESCredsViewModel resCredsViewModel, IPopupWrapper popupWrapper, ICookieManagerService cookieManagerService, INativePopupService nativePopupService,
            SabreCredsViewModel sabreCredsViewModel, IServiceProvider serviceProvider,
            IFileSaverService fileSaverService)
        {
            _viewModel = viewModel;
            _userAccountService = userAccountService;
            _authorizationService = authorizationService;
            _internetState = internetState;
            _websiteExternalLinksViewModel = websiteExternalLinksViewModel;
            _logger = logger;
            _contactListPageService = contactListPageService;
            _papyrusService = papyrusService;
            _preferencesService = preferencesService;
            _mainPageNavigation = mainPageNavigation;
            _webViewNavigationService = webViewNavigationService;
            _statusBarService = statusBarService;
            _resCredsViewModel = resCredsViewModel;
            _popupWrapper = popupWrapper;
            _cookieManagerService = cookieManagerService;
            _nativePopupService = nativePopupService;
            _sabreCredsViewModel = sabreCredsViewModel;
            _serviceProvider = serviceProvider;
            _fileSaverService = fileSaverService;
        }

        /// <summary>
        /// True only when the route's application runs in offline mode and its content counts as
        /// loaded. For example, "/ContactList" passes the second check unconditionally, while
        /// "/Papyrus" depends on cached metadata.
        /// </summary>
        public bool IsOffLinePageAndAlreadyLoaded(string routeUrl)
        {
            return ApplicationRoutes.IsOffLineModeApplication(ApplicationRoutes.GetNameByRoute(routeUrl))
                   && IsPageOrPapyrusDataInCache(routeUrl);
        }

        public T ConstructPage<T>(string routeUrl) where T : Page
        {
            // A cache hit skips the offline bookkeeping and construction. The cast throws
            // InvalidCastException if the route was cached under a different page type.
            if (_pagesCache.TryGetValue(routeUrl, out var value))
            {
                return (T)value;
            }

            // Applications are matched by RedirectUrl, so a route with no matching application
            // skips the offline list update entirely.
            var selectedApp = MainLayoutViewModel.UserApplications.FirstOrDefault(x => x.RedirectUrl == routeUrl);
            if (selectedApp is { WorksOffline: true })
            {
                var offlineAppsLoaded = GetOffLineAppsLoadedList();
                // Each name is appended once. For example, stored ["A"] plus opening app B becomes
                // ["A","B"] and is written back as JSON, while reopening A writes nothing.
                if (offlineAppsLoaded != null && !offlineAppsLoaded.Contains(selectedApp.Name))
                {
                    offlineAppsLoaded.Add(selectedApp.Name);
                    var strOfflineAppsLoaded = JsonSerializer.Serialize(offlineAppsLoaded);
                    _preferencesService.SetToDefault("isOfflineAppsLoaded", strOfflineAppsLoaded);
                }
            }

            // Dispatches on the requested type. Any type not listed throws ArgumentException
            // before anything is cached, though the offline list may already have been updated
            // above.
            var page = typeof(T) switch
            {
                { } t when t == typeof(ExternalLinksPage) => ConstructExternalLinksPage(routeUrl) as Page,
                { } t when t == typeof(WebsitesPage) => ConstructWebsitesPage(routeUrl),
                { } t when t == typeof(Papyrus.PapyrusFlyoutPage) => ConstructPapyrusPage(),
                { } t when t == typeof(ContactListFlyoutPage) => ConstructContactListPage(),
                { } t when t == typeof(ReportsAndDebriefsPage) => ConstructReportsAndDebriefsPage(),
                _ => throw new ArgumentException("Unsupported page type")
            };

            // Pages are kept only for offline-mode routes or routes listed on the dashboard. Any
            // other route gets a fresh page on every call.
            var isRouteInDashboard = _viewModel.DashboardItems.FirstOrDefault(i => i.Route == routeUrl) != null;
            if (ApplicationRoutes.IsOffLineModeApplication(ApplicationRoutes.GetNameByRoute(routeUrl)) ||
                isRouteInDashboard)
            {
                // Dictionary.Add throws on a duplicate key; the TryGetValue check at the top is
                // what keeps an already cached route from reaching here in the same call.
                _pagesCache.Add(routeUrl, page);
            }

            return (T)page;
        }

        public void ClearCache()
        {
            // Only the in-memory pages are dropped. The isOfflineAppsLoaded preference survives,
            // so IsOffLinePageAndAlreadyLoaded keeps answering from it.
            _pagesCache.Clear();
        }

        private ExternalLinksPage ConstructExternalLinksPage(string routeUrl)
        {
            return new ExternalLinksPage(routeUrl, _viewModel, _userAccountService, _websiteExternalLinksViewModel,
                _preferencesService, _logger,
                _internetState, _mainPageNavigation, _statusBarService, _cookieManagerService);
        }

        private WebsitesPage ConstructWebsitesPage(string routeUrl)
        {
            // Passes this factory instance in, so the WebsitesPage shares the same page cache.
            return new WebsitesPage(routeUrl, _viewModel, _logger, _userAccountService, _authorizationService,
                _websiteExternalLinksViewModel, this, _mainPageNavigation, _webViewNavigationService, _resCredsViewModel, _popupWrapper, _cookieManagerService, 
                _preferencesService, _nativePopupService, _sabreCredsViewModel, _fileSaverService);
        }

        private Papyrus.PapyrusFlyoutPage ConstructPapyrusPage()
        {
            return new Papyrus.PapyrusFlyoutPage(_viewModel, _logger, _userAccountService, _authorizationService,
                _internetState, _websiteExternalLinksViewModel, this, _mainPageNavigation, _webViewNavigationService, _resCredsViewModel, _popupWrapper, 
                _papyrusService, _cookieManagerService, _preferencesService);
        }

        private ContactListFlyoutPage ConstructContactListPage()
        {
            return new ContactListFlyoutPage(_viewModel, _logger, _mainPageNavigation,
                _contactListPageService);
        }

        private ReportsAndDebriefsPage ConstructReportsAndDebriefsPage()
        {
            // Resolved from the container on each call rather than injected. GetService returns
            // null for an unregistered type, and that null is passed on to the page unchecked.
            var reportsAndDebriefsViewModel = _serviceProvider.GetService<ReportsAndDebriefsViewModel>();
            var websiteExternalLinksPagesFactory = _serviceProvider.GetService<IWebsiteExternalLinksPagesFactory>();

            return new ReportsAndDebriefsPage(_viewModel, _logger, _mainPageNavigation, reportsAndDebriefsViewModel, websiteExternalLinksPagesFactory);
        }

        private bool IsPageOrPapyrusDataInCache(string routeUrl)
        {
            // Papyrus counts as loaded whenever the Papyrus service has cached metadata,
            // regardless of the preference list.
            if (string.Equals(routeUrl, "/Papyrus"))
                return _papyrusService.HasCachedMetadata();

            var isOfflineAppsLoaded = GetOffLineAppsLoadedList();
            var selectedApp = MainLayoutViewModel.UserApplications.FirstOrDefault(x => x.RedirectUrl == routeUrl);
            // ContactList is always treated as loaded. Other routes need a matching application
            // whose name appears in the stored list.
            return string.Equals(routeUrl, "/ContactList") || (isOfflineAppsLoaded != null && selectedApp != null && isOfflineAppsLoaded.Contains(selectedApp.Name));
        }

        private List<string> GetOffLineAppsLoadedList()
        {
            // A missing or empty preference yields an empty list. Malformed JSON makes Deserialize
            // throw JsonException, and the JSON literal null deserializes to null, which callers
            // check for.
            var isOfflineAppsLoadedString = _preferencesService.Get("isOfflineAppsLoaded", null);
            return string.IsNullOrEmpty(isOfflineAppsLoadedString)
                ? new List<string>()
                : JsonSerializer.Deserialize<List<string>>(isOfflineAppsLoadedString);
        }
    }
}
