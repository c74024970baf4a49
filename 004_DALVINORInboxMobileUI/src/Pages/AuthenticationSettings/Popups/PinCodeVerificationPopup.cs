using DALVINOR.Inbox.Mobile.Core.Enums.Authentication;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.ViewModels;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.Popups;

/// <summary>
/// Locks the app until the user's PIN is entered. A wrong PIN tells how many attempts are left;
/// the last wrong one resets the lock and signs the user out. The popup can't be dismissed by a
/// tap outside it.
/// </summary>
public class PinCodeVerificationPopup : CustomizedMauiPopup
{
    private const int PIN_CODE_LENGTH = 4;

    private readonly ApplicationAuthorizationViewModel _applicationAuthorizationViewModel;
    private readonly INativePopupService _nativePopupService;
    private readonly PinCodeEntry _pinCodeEntry;

    public PinCodeVerificationPopup(MainLayoutViewModel mainLayoutViewModel,
        ApplicationAuthorizationViewModel applicationAuthorizationViewModel, INativePopupService nativePopupService)
    {
        _applicationAuthorizationViewModel = applicationAuthorizationViewModel;
        _nativePopupService = nativePopupService;
        BindingContext = mainLayoutViewModel;
        CanBeDismissedByTappingOutsideOfPopup = false;
        this.SetBinding(ColorProperty, nameof(MainLayoutViewModel.MenuItemSelectedBackground));

        var titleLabel = new Label
        {
            Text = "Enter PIN",
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Center
        };
        titleLabel.SetBinding(Label.TextColorProperty, nameof(MainLayoutViewModel.MenuItemTextColor));

        _pinCodeEntry = new PinCodeEntry
        {
            IsPassword = true,
            Keyboard = Keyboard.Numeric,
            MaxLength = PIN_CODE_LENGTH,
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 24
        };
        _pinCodeEntry.SetBinding(Entry.TextColorProperty, nameof(MainLayoutViewModel.MenuItemTextColor));
        _pinCodeEntry.TextChanged += PinCodeEntry_TextChanged;

        var content = new VerticalStackLayout
        {
            Padding = 15,
            Spacing = 8,
            WidthRequest = 300,
            Children = { titleLabel, _pinCodeEntry }
        };
        content.SetBinding(VisualElement.BackgroundColorProperty, nameof(MainLayoutViewModel.MenuItemSelectedBackground));
        Content = content;
    }

    /// <summary>
    /// The PIN is checked once all its digits are in.
    /// </summary>
    private async void PinCodeEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (e.NewTextValue?.Length != PIN_CODE_LENGTH)
        {
            return;
        }

        var result = await _applicationAuthorizationViewModel.VerifyEnteredPinCodeAsync(e.NewTextValue);
        if (result == PinCodeCheckResult.LoginFailure)
        {
            _pinCodeEntry.Text = string.Empty;
            await _nativePopupService.ShowUnsuccessfulLoginPopupAsync(_applicationAuthorizationViewModel.UnsuccessfulLoginText);
            return;
        }

        // A right PIN unlocks; after the last wrong one the lock was reset and sign-out has begun.
        Close(result == PinCodeCheckResult.LoginSuccess);
    }
}
