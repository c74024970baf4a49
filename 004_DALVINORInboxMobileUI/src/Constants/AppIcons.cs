/*
 * Maps dashboard application display names to icon image paths. The path constants all sit under
 * /images/dashboard/ and carry no file extension. A private dictionary, built on the first lookup,
 * pairs each display name with one of them, and GetIconNameByAppName is the only public way to
 * query it. Lookups are exact and case-sensitive, and an unknown name yields an empty string
 * rather than an error.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DALVINOR.Inbox.Mobile.UI.Constants
{
    public static class AppIcons
    {
        /// <summary>
        /// Both Sentinel constants hold the same path, so the "Sentinel" and "Sentinel Admin"
        /// entries below resolve to the same image, even though the map uses SENTINEL_ICON for
        /// both.
        /// </summary>
        public const string SENTINEL_ICON = "/images/dashboard/logo_sentinel";
        public const string SENTINEL_ADMIN_ICON = "/images/dashboard/logo_sentinel";
        public const string TRIPINFO_ICON = "/images/dashboard/logo_tripinfo";
        public const string RESERVE_ICON = "/images/dashboard/logo_reserve";
        public const string SABRE_ICON = "/images/dashboard/logo_sabre";
        public const string COMMUTER_INFO_ICON = "/images/dashboard/logo_commuter_info";
        public const string THE_LINE_ICON = "/images/dashboard/logo_line";
        public const string MOBILE_LINKS_ICON = "/images/dashboard/logo_mobile_links";
        public const string COMPASS_ICON = "/images/dashboard/logo_compass";
        public const string CONTRACT_QRH_ICON = "/images/dashboard/logo_contract_qrh";
        public const string HOTELS_ICON = "/images/dashboard/logo_hotels";
        public const string MEMBER_LOOKUP_ICON = "/images/dashboard/logo_member_lookup";
        public const string LOGBOOK_ICON = "/images/dashboard/logo_logbook";
        public const string MUTUAL_BASE_EXCHANGE_ICON = "/images/dashboard/logo_mutual_base_exchange";
        public const string ACCIDENT_ICON = "/images/dashboard/logo_accident";
        public const string KCM_ICON = "/images/dashboard/logo_kcm";
        public const string DEBRIEFS_ICON = "/images/dashboard/logo_debriefs";
        public const string PBS_ICON = "/images/dashboard/logo_pbs";
        public const string TTS_ICON = "/images/dashboard/logo_tts";
        public const string DOTC_ICON = "/images/dashboard/logo_dotc";
        public const string VMS_ICON = "/images/dashboard/logo_vms";
        public const string TRAINING_ICON = "/images/dashboard/logo_training";
        public const string FOS_FEATURES_ICON = "/images/dashboard/logo_fos_features";
        public const string DIRECT_CONNECT_ICON = "/images/dashboard/logo_direct_connect";
        public const string CCI_WEB_ICON = "/images/dashboard/logo_cci_web";
        public const string JETNET_ICON = "/images/dashboard/logo_jetnet";
        public const string AA_PILOTS_ICON = "/images/dashboard/logo_aa_pilots";
       
        /// <summary>
        /// Null until the first lookup; once filled it is never rebuilt or cleared, so the
        /// name-to-icon pairs stay fixed for the life of the process.
        /// </summary>
        private static Dictionary<string, string> _mapNamesIcons;

        /// <summary>
        /// Fills the map only while it is still null. Dictionary.Add throws on a repeated key, so
        /// every name added here must stay distinct, and keys are compared with the default
        /// ordinal, case-sensitive string comparer.
        /// </summary>
        private static void InitMapNamesIconsIfNeeded()
        {
            if (_mapNamesIcons != null)
            {
                return;
            }
            _mapNamesIcons = new Dictionary<string, string>();
            _mapNamesIcons.Add("Sentinel", AppIcons.SENTINEL_ICON);
            _mapNamesIcons.Add("Sentinel Admin", AppIcons.SENTINEL_ICON);
            _mapNamesIcons.Add("Sabre", AppIcons.SABRE_ICON);
            _mapNamesIcons.Add("Trip Info", AppIcons.TRIPINFO_ICON);
            _mapNamesIcons.Add("Reserve", AppIcons.RESERVE_ICON);
            _mapNamesIcons.Add("Commuter Info", AppIcons.COMMUTER_INFO_ICON);
            _mapNamesIcons.Add("The Line", AppIcons.THE_LINE_ICON);
            _mapNamesIcons.Add("Mobile Links", AppIcons.MOBILE_LINKS_ICON);
            _mapNamesIcons.Add("Compass", AppIcons.COMPASS_ICON);
            _mapNamesIcons.Add("Contract QRH", AppIcons.CONTRACT_QRH_ICON);
            _mapNamesIcons.Add("Hotels", AppIcons.HOTELS_ICON);
            _mapNamesIcons.Add("Member Lookup", AppIcons.MEMBER_LOOKUP_ICON);
            _mapNamesIcons.Add("Logbook", AppIcons.LOGBOOK_ICON);
            _mapNamesIcons.Add("Mutual Base Exchange", AppIcons.MUTUAL_BASE_EXCHANGE_ICON);
            _mapNamesIcons.Add("Accident", AppIcons.ACCIDENT_ICON);
            _mapNamesIcons.Add("KCM", AppIcons.KCM_ICON);
            _mapNamesIcons.Add("Debriefs", AppIcons.DEBRIEFS_ICON);
            _mapNamesIcons.Add("PBS", AppIcons.PBS_ICON);
            _mapNamesIcons.Add("TTS", AppIcons.TTS_ICON);
            _mapNamesIcons.Add("DOTC", AppIcons.DOTC_ICON);
            _mapNamesIcons.Add("VMS", AppIcons.VMS_ICON);
            _mapNamesIcons.Add("Training", AppIcons.TRAINING_ICON);
            _mapNamesIcons.Add("FOS Features", AppIcons.FOS_FEATURES_ICON);
            _mapNamesIcons.Add("Direct Connect", AppIcons.DIRECT_CONNECT_ICON);
            _mapNamesIcons.Add("CCI Web", AppIcons.CCI_WEB_ICON);
            _mapNamesIcons.Add("Jetnet", AppIcons.JETNET_ICON);
            _mapNamesIcons.Add("AA Pilots", AppIcons.AA_PILOTS_ICON);
        }

        /// <summary>
        /// Does an exact-match lookup after making sure the map exists. "Hotels" returns
        /// "/images/dashboard/logo_hotels", while "hotels" or a name with no entry returns
        /// string.Empty. A null appName makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public static string GetIconNameByAppName(string appName)
        {
            InitMapNamesIconsIfNeeded();

            if (_mapNamesIcons.ContainsKey(appName))
            {
                return _mapNamesIcons[appName];
            }
            return string.Empty;
        }
    }
}
