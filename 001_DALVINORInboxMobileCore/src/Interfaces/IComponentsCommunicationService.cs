using System;


namespace DALVINOR.Inbox.Mobile.Core.Interfaces
{
    /// <summary>
    /// Service is responsible for the communication components.
    /// </summary>
    public interface IComponentsCommunicationService
    {
        /// <summary>
        /// Need to call when the user clicks the "Save" button.
        /// </summary>
        void SaveButtonClicked();

        /// <summary>
        /// Event is triggered when the user clicks the "Save" button.
        /// </summary>
        event EventHandler OnSaveButtonClicked;

        /// <summary>
        /// Need to call when the user clicks the "Back" button.
        /// </summary>
        void BackButtonClicked();

        /// <summary>
        /// Event is triggered when the user clicks the "Back" button.
        /// </summary>
        event EventHandler OnBackButtonClicked;
    }
}
