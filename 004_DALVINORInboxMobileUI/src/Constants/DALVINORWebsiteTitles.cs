namespace DALVINOR.Inbox.Mobile.UI.Constants
{
	/// <summary>
	/// These are menu titles. The field names match DALVINORWebsiteLinks one for one, so an entry
	/// added here needs its link there too.
	/// </summary>
	public static class DALVINORWebsiteTitles
	{
        public const string COMMUTER_INFO = "Commuter Info";
		public const string THE_LINE = "The Line";
		public const string MOBILE_LINKS = "Mobile Links";
		public const string COMPASS = "Compass";
		public const string CONTRACT_QRH = "Contract QRH";
		public const string HOTELS = "Hotels";
		public const string MEMBER_LOOKUP = "Member Lookup";
		public const string LOGBOOK = "Logbook";
		public const string MUTUAL_BASE_EXCHANGE = "Mutual Base Exchange";
		public const string ACCIDENT = "Accident";
		public const string DALVINOR_NEWS = "DALVINOR News Digest";
		public const string KCM = "KCM";
		public const string DEBRIEFS = "Debriefs";
	}
}
