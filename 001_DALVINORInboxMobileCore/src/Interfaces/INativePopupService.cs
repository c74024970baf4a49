using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
	/// <summary>
	/// Service allows show native popups.
	/// </summary>
	public interface INativePopupService
	{
		/// <summary>
		/// Current page.
		/// </summary>
		string CurrentPage { get; set; }


		/// <summary>
		/// Method allows show unsuccessful login popup.
		/// </summary>
		/// <returns><see cref="Task"/></returns>
		Task ShowUnsuccessfulLoginPopupAsync(string bodyText);

		/// <summary>
		/// Method allows show confirmation popup.
		/// </summary>
		/// <returns><see cref="Task{bool}"/>.</returns>
		Task<bool> ShowConfirmationPopupAsync();

		/// <summary>
		/// Method allows show basic popup.
		/// </summary>
		/// <returns><see cref="Task"/></returns>
		Task ShowBasicPopup(string bodyText);

		/// <summary>
		/// Method allows show app status info.
		/// </summary>
		/// <returns><see cref="Task"/></returns>
		Task ShowAppStatusInfo();

		/// <summary>
		/// Method allows show my domicile rep popup.
		/// </summary>
		/// <returns><see cref="Task"/></returns>
		Task ShowMyDomicileRep();
	}
}
