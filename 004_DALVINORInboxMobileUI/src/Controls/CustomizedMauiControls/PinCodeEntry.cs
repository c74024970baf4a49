namespace DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;

/// <inheritdoc />
/// <summary>
/// Creates a PinCode field to be used for input on Logon and PIN change
/// </summary>
public class PinCodeEntry : Entry
{
    /// <summary>
    /// Adds no behaviour over Entry; all input handling is inherited from the base.
    /// </summary>
    public PinCodeEntry()
    {
    }
}
