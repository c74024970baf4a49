/*
 * Contract for a confirmation popup whose result is a bool; only the text argument is required.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public interface IPopupService
{
    Task<bool> ShowConfirmationPopup(string text, string? title = null,
        string confirmButtonText= "OK", string? cancelButtonText = null,
        bool canBeDismissed = true);
}
