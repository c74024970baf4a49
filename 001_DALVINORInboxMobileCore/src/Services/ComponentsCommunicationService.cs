/*
 * Relays save and back button presses between components. Each method raises its event
 * synchronously with this service as the sender, and does nothing when no handler is attached.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;

namespace DALVINOR.Inbox.Mobile.Core.Services
{
    public class ComponentsCommunicationService : IComponentsCommunicationService
    {
        public event EventHandler OnSaveButtonClicked;
        public void SaveButtonClicked()
        {
            OnSaveButtonClicked?.Invoke(this, EventArgs.Empty);
        }
        public event EventHandler OnBackButtonClicked;
        public void BackButtonClicked()
        {
            OnBackButtonClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
