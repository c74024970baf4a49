/*
 * Shows a confirmation popup over the app's main page and waits for it to close. Only a boolean
 * true result counts as confirmed; any other result, including a dismissal with no result, returns
 * false.
 */
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Views;
using CommunityToolkit.Maui.Views;

namespace DALVINOR.Inbox.Mobile.Papyrus.Services;

public class PopupService:IPopupService
{
    public async Task<bool> ShowConfirmationPopup(string text, string? title = null, string positiveOption = "OK", string? negativeOption = null, bool canBeDismissed = true)
    {
        var popup = new ConfirmationPopup(
            new ConfirmationPopupViewModel(text, title, positiveOption, negativeOption, canBeDismissed));

        var result = await Application.Current!.MainPage!.ShowPopupAsync(popup);

        return result is bool boolResult && boolResult;
    }
}
