/*
 * Keeps a dark-mode flag for a divider in step with the view model. It reads IsDark at init,
 * re-reads it and re-renders on each StateHasChangedMessage, and unregisters from the messenger on
 * Dispose.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public partial class CustomizedMudDivider: ComponentBase, IDisposable
    {

        [Inject] private MainLayoutViewModel ViewModel { get; set; }
        
        private bool _activeDarkMode;
        
        private bool _disposed; // To detect redundant calls

        protected override void OnInitialized()
        {
            _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
            // The registration is keyed by this instance, so the Unregister call in Dispose
            // removes exactly this handler.
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
            {
                _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
                await InvokeAsync(StateHasChanged);
            });
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // _disposed makes a second Dispose call do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                }

                _disposed = true;
            }
        }
    }
}
