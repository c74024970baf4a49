namespace DALVINOR.Inbox.Mobile.Core.Models
{
	/// <summary>
	/// The available environment types.
	/// </summary>
	public enum EnvironmentType
	{
		/// <summary>
		/// Integ is 0, so an unset environment value reads as Integ.
		/// </summary>
		Integ,
		QA,
		UAT,
		Production
	}
}
