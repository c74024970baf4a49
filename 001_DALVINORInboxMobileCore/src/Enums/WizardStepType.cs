namespace DALVINOR.Inbox.Mobile.Core.Enums
{
    /// <summary>
    /// Keep the first member explicitly numbered; inserting a member before Welcome shifts every
    /// later index.
    /// </summary>
    public enum WizardStepType
    {
        // We need to start this enum from 1
        // since the Blazor BitWizardStep.Index property has the following explanation:
        // you must leave `Index` with zero value, otherwise BitWizard throws a `InvalidOperationException`.
        Welcome = 1,
        Preferences,
        NotificationSettings,
        AuthenticationSettings
    }
}
