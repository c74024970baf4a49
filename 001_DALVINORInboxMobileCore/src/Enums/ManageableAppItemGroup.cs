namespace DALVINOR.Inbox.Mobile.Core.Enums
{
	/// <summary>
	/// Available manageable application item group.
	/// </summary>
	public enum ManageableAppItemGroup
	{
		/// <summary>
		/// None
		/// </summary>
		None,

		/// <summary>
		/// Mobile applications
		/// </summary>
		AppGroup,

		/// <summary>
		/// MyDomicileRep, Benefits, Labor Contract
		/// </summary>
		WebsiteGroup,

		/// <summary>
		/// Pay Reference Chart, Labor Agreement, GTNs
		/// </summary>
		ExternalLinksGroup,

		/// <summary>
		/// Schedule Change, Payroll, Bid, Preferences, Aptitude Quiz
		/// </summary>
		Personal,

		/// <summary>
		/// Applications under test; their group header gets no toggler
		/// </summary>
		testApps,

		/// <summary>
		/// Papyrus applications; they can't be moved under the office applications
		/// </summary>
		PapyrusApps,

		/// <summary>
		/// Office applications; they can't be moved under the Papyrus applications
		/// </summary>
		officeApps
	}
}
