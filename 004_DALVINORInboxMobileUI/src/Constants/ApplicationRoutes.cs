/*
 * Keeps the app's route strings and translates between routes and the titles shown for them. A
 * lazily built dictionary pairs fixed routes with titles, then adds one entry per item in
 * MainLayoutViewModel.UserApplications, keyed by its RedirectUrl; a second lazily built list holds
 * the names of apps that work offline. The lookup methods run their initializer before reading,
 * except IsKnownRoute, which reads the dictionary as it stands. ClearRoutesNamesMap empties both
 * collections, so the next lookup rebuilds them from the current user applications.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public static class ApplicationRoutes
    {
        public const string NOTIFICATION_LIST = "/notification-list";
        public const string WIZARD = "/wizard";
        public const string DASHBOARD = "/dashboard";
        public const string APPLICATION_SETTINGS = "/application-settings";
        public const string MANAGE_APPLICATION_THEME = "/application-theme";
        public const string MANAGE_APPLICATION_TEXT_SIZE = "/application-text-size";
        public const string MANAGE_NOTIFCATION_CATEGORIES = "/manage-notification-categories";
        public const string MANAGE_NOTIFCATION_PRIORITIES = "/manage-notification-priorities";
        public const string AUTHORIZATION = "/authorization";
        public const string PROFILE = "/profile";
        public const string SENTINEL = "/sentinel";
        public const string ABOUT_APP = "/about";
        public const string LOGOUT = "/logout";
        public const string LOGIN = "/login";
        public const string FAQ = "/faq";
        public const string PAPYRUS = "/Papyrus";
        public const string CONTACT_LIST = "/ContactList";
        public const string REPORTS_AND_DEBRIEFS = "/ReportsDebriefs";
        public static string FORGOT_PASSWORD = "/forgotpassword";
        public static string PRIVACY_POLICY = "/privacypolicy";
        public static string MY_TRIP_INFO = "/mytripinfo";
        public const string DALVINOR_WEBSITE_EXTERNAL_LINKS = "/dalvinor-website-external-links";
        public static string FEEDBACK = "mailto:feedback@crewapp.example?subject=DALVINOR Pilot feedback";
        public const string MANAGE_SETUP_SABRE_PASSWORD = "/sabre";
        public const string MANAGE_SETUP_RES_PASSWORD = "/res";
        /// <summary>
        /// Each wizard step route appends the numeric value of a WizardStepType member to WIZARD.
        /// None of them is a key in the route map, so they get a title only through the substring
        /// fallback in GetNameByRoute.
        /// </summary>
        public readonly static string WIZARD_WELCOME = $"{WIZARD}/{(int)WizardStepType.Welcome}";
        public readonly static string WIZARD_PREFERENCES = $"{WIZARD}/{(int)WizardStepType.Preferences}";
        public readonly static string WIZARD_NOTITIFCATION_SETTINGS = $"{WIZARD}/{(int)WizardStepType.NotificationSettings}";
        public readonly static string WIZARD_AUTHENTICATION_SETTINGS = $"{WIZARD}/{(int)WizardStepType.AuthenticationSettings}";
        public const string AUTHENTICATION_SETTINGS = "/auth-settings";
        public const string SIDE_MENU = "side-menu";

        public static List<string> WizardSubPages = new List<string>(new string[] { "Authentication settings", "Preferences", "Welcome", "Notification Settings" });

        private static Dictionary<string, string> _mapRoutesNames;
        private static List<string> _offLineAppsNames;
        /// <summary>
        /// ClearRoutesNamesMap does not reset this flag, but an emptied map already forces a
        /// rebuild on its own.
        /// </summary>
        private static bool _isUserApplicationsRoutesNamesAdded = false;

        /// <summary>
        /// Builds the list only when it is null or empty. The three fixed names are always
        /// appended, so a built list is never empty and is not rebuilt until ClearRoutesNamesMap
        /// empties it.
        /// </summary>
        private static void InitOffLineAppsIfNeeded()
        {

            if (_offLineAppsNames != null && _offLineAppsNames.Any())
            {
                return;
            }

            _offLineAppsNames = MainLayoutViewModel.UserApplications
                .Where(x => x.WorksOffline)
                .Select(x => x.Name)
                .ToList();

            //Hardcoded applications names:
            _offLineAppsNames.AddRange(new List<string> { "Dashboard", "Inbox", "Settings" });
        }

        private static void InitMapRoutesNamesIfNeeded()
        {
            // The early return needs all four conditions at once. So whenever UserApplications
            // holds any item, the map is rebuilt on every call; it is reused only when that list
            // is empty and a non-empty map from an earlier build exists.
            if (!MainLayoutViewModel.UserApplications.Any() && _mapRoutesNames != null && _mapRoutesNames.Any() && _isUserApplicationsRoutesNamesAdded)
            {
                return;
            }

            _mapRoutesNames = new Dictionary<string, string>
            {
                { NOTIFICATION_LIST, "Inbox"},
                { DASHBOARD, "Dashboard" },
                { APPLICATION_SETTINGS, "Settings"},
                { PROFILE, "Profile" },
                { FAQ , "FAQ" },
                { LOGIN , "Login" },
                { PRIVACY_POLICY , "Privacy policy" },
                { MY_TRIP_INFO, "Trip Info" },
                { FEEDBACK, "Feedback" },
                { ABOUT_APP, "About App" },
                { DALVINOR_WEBSITE_EXTERNAL_LINKS, "DALVINOR Website" },
                { AUTHENTICATION_SETTINGS, "Authentication settings" },
                { MANAGE_SETUP_SABRE_PASSWORD, "Sabre password" },
                { WIZARD, "Welcome" },
                {PAPYRUS, "Papyrus"},
                        {CONTACT_LIST, "Contact List"},
                {REPORTS_AND_DEBRIEFS, "Reports/Debriefs"},
                {  MANAGE_SETUP_RES_PASSWORD, "RES password" }
            };

            // A user application whose RedirectUrl is already a key, from the fixed routes or an
            // earlier application, is skipped, so the first title registered for a route is kept.
            foreach (var app in MainLayoutViewModel.UserApplications)
            {
                if (!_mapRoutesNames.ContainsKey(app.RedirectUrl))
                {
                    _mapRoutesNames.Add(app.RedirectUrl, app.Name);   
                }
            }

            _isUserApplicationsRoutesNamesAdded = true;
        }

        /// <summary>
        /// Tries an exact key first, then returns the title of the first key, in enumeration order,
        /// found anywhere inside route. For example, "/notification-list/5" has no exact entry but
        /// contains "/notification-list", giving "Inbox"; a route that matches nothing gives
        /// string.Empty.
        /// </summary>
        public static string GetNameByRoute(string route)
        {
            InitMapRoutesNamesIfNeeded();

            if (_mapRoutesNames.ContainsKey(route))
            {
                return _mapRoutesNames[route];
            }
            foreach (var item in _mapRoutesNames)
            {
                if (route.Contains(item.Key))
                {
                    return _mapRoutesNames[item.Key];

                }
            }
           

            return string.Empty;
        }
        /// <summary>
        /// Reverse lookup by linear scan: when several routes share a title, the first one
        /// enumerated wins; an unmatched name gives string.Empty.
        /// </summary>
        public static string GetRouteByName(string name)
        {
            InitMapRoutesNamesIfNeeded();

            foreach(var kvp in _mapRoutesNames)
            {
                if(name == kvp.Value)
                {
                    return kvp.Key;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Case-sensitive membership test; "Dashboard", "Inbox" and "Settings" always count as
        /// offline-capable.
        /// </summary>
        public static bool IsOffLineModeApplication(string appName)
        {
            InitOffLineAppsIfNeeded();

            return _offLineAppsNames.Contains(appName);
        }

        public static void ClearRoutesNamesMap()
        {
            _mapRoutesNames?.Clear();
            _offLineAppsNames?.Clear();
        }

        /// <summary>
        /// Reads the map without initializing it, so an earlier lookup must have built it. After
        /// ClearRoutesNamesMap this returns false for every route until a later lookup rebuilds the
        /// map.
        /// </summary>
        public static bool IsKnownRoute(string route)
        {
            return _mapRoutesNames.ContainsKey(route);
        }

        /// <summary>
        /// Exact, case-sensitive comparison against three page titles.
        /// </summary>
        public static bool HasFixedNavBarHeight(string pageName)
        {
            return pageName == "Commute Info" || pageName == "MyOT" || pageName == "Trips";
        }
    }
}
