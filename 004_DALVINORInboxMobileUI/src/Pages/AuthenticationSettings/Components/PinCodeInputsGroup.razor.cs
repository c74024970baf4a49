using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Pages.AuthenticationSettings.Components;

/// <summary>
/// The PIN and its confirmation, written into the form model. The group is valid when the PIN is
/// switched off, or when both fields pass AuthenticationSettingsFormValidator; IsValidChanged
/// tells each change of that, starting with the first value.
/// </summary>
public partial class PinCodeInputsGroup : ComponentBase
{
    private const int PinCodeLength = 4;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Parameter]
    public AuthenticationSettingsFormModel FormModel { get; set; } = null!;

    [Parameter]
    public EventCallback<bool> IsValidChanged { get; set; }

    private bool? _isValid;

    protected override Task OnParametersSetAsync() => UpdateValidityAsync();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The inputs take digits only, at most PinCodeLength of them.
            await JsRuntime.InvokeVoidAsync("setInputValidation", "pin-code-input", PinCodeLength);
            await JsRuntime.InvokeVoidAsync("setInputValidation", "pin-code-confirmation-input", PinCodeLength);
        }
    }

    private Task OnPinCodeChanged(string pinCode)
    {
        FormModel.PinCode = pinCode ?? string.Empty;
        return UpdateValidityAsync();
    }

    private Task OnPinCodeConfirmationChanged(string pinCodeConfirmation)
    {
        FormModel.PinCodeConfirmation = pinCodeConfirmation ?? string.Empty;
        return UpdateValidityAsync();
    }

    private async Task UpdateValidityAsync()
    {
        bool isValid = !FormModel.IsPinCodeEnabled ||
            (AuthenticationSettingsFormValidator.ValidatePinCodeField(FormModel.PinCode) is null &&
             AuthenticationSettingsFormValidator.ValidatePinCodeConfirmationField(FormModel.PinCodeConfirmation, FormModel.PinCode) is null);

        if (_isValid != isValid)
        {
            _isValid = isValid;
            await IsValidChanged.InvokeAsync(isValid);
        }
    }
}
