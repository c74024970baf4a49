/*
 * Holds fixed absolute URLs, each paired with the title of the same field name in
 * ExternalLinksTitles. Unlike the DALVINORWebsiteLinks fields, which are set at runtime, these are
 * const and change only with a rebuild.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks
{
	public static class ExternalLinks
	{
		public const string PBS = "https://aapilots.aa.com/private/pbs/";
		public const string TTS = "https://aapilots.aa.com/private/triptrade/";
		public const string DOTC = "https://aapilots.aa.com/private/DOTC/index.asp";
		public const string VMS = "https://aapilots.aa.com/private/bidding/biddingVacation.asp";
		public const string TRAINING = "https://aapilots.aa.com/private/flightacad/training/";
		public const string FOS_FEATURES = "https://aapilots.aa.com/private/fos/index.asp";
		public const string DIRECT_CONNECT = "https://aapilots.aa.com/private/DirectConnect/";
		public const string CCI_WEB = "https://crewcheckin.aa.com/CrewCheckinWebApp/index.html";
		public const string JETNET = "https://newjetnet.aa.com/";
		public const string AA_PILOTS = "https://aapilots.aa.com/private/";
    }
}
