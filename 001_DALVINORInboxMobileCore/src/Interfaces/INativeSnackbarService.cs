using System;
using System.Threading.Tasks;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// The success snackbar defaults its action text to "x" and its action to null, so no callback
    /// runs unless one is given.
    /// </summary>
    public interface INativeSnackbarService
    {
		/// <summary>
		/// Method allows to show snackbar.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <returns><see cref="Task"/></returns>
		Task ShowSnackbarAsync(string message);

		/// <summary>
		/// Method allows to show success snackbar.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="actionText">Action button text.</param>
		/// <param name="action">Action.</param>
		/// <returns><see cref="Task"/></returns>
		Task ShowSuccessSnackbarAsync(string message, string actionText = "x", Action action = null);
	}
}
