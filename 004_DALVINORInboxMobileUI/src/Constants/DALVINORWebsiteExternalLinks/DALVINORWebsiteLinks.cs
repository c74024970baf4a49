namespace DALVINOR.Inbox.Mobile.UI.Constants.DALVINORWebsiteExternalLinks
{
	/// <summary>
	/// These are mutable statics, null until assigned at runtime. Each one pairs with the field of
	/// the same name in DALVINORWebsiteTitles.
	/// </summary>
	public static class DALVINORWebsiteLinks
	{
		public static string COMMUTER_INFO;
		public static string THE_LINE;
		public static string MOBILE_LINKS;
		public static string COMPASS;
		public static string CONTRACT_QRH;
		public static string HOTELS;
		public static string MEMBER_LOOKUP;
		public static string LOGBOOK;
		public static string MUTUAL_BASE_EXCHANGE;
		public static string ACCIDENT;
		public static string DALVINOR_NEWS;
		public static string KCM;
		public static string DEBRIEFS;
	}
}
