/*
 * Display titles for the ExternalLinks entries, matched by identical field names. A link added
 * there needs its title added here.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks
{
	public static class ExternalLinksTitles
	{
        public const string PBS = "PBS";
		public const string TTS = "TTS";
		public const string DOTC = "DOTC";
		public const string VMS = "VMS";
		public const string TRAINING = "Training";
		public const string FOS_FEATURES = "FOS Features";
		public const string DIRECT_CONNECT = "Direct Connect";
		public const string CCI_WEB = "CCI Web";
		public const string JETNET = "Jetnet";
		public const string AA_PILOTS = "AA Pilots";
	}
}
