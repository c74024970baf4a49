using DALVINOR.Inbox.Mobile.Core.Interfaces;


namespace DALVINOR.Inbox.Mobile.Core.Messages
{
    /// <summary>
    /// Message is triggered when the user has unsaved changes on the Settings page.
    /// </summary>
    public class SettingsUnsavedChangesMessage : IWeakReferenceMessage
    {
    }
}
