/*
 * Renders a footer whose classes combine the dark-mode background, caller-supplied classes and
 * fixed padding. Initialization loads saved preferences, reads IsDark, subscribes to
 * StateHasChangedMessage and builds the class list. Each message re-reads IsDark, rebuilds the
 * list and re-renders, and Dispose drops the subscription.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public partial class CustomizedMudFooter : ComponentBase, IDisposable
    {
        [Parameter]
        public int ElevationLevel { get; set; } = 2;
        
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Classes { get; set; }
        
        [Inject] 
        private MainLayoutViewModel ViewModel { get; set; }
      
        private string _classList = string.Empty;
        
        private bool _activeDarkMode;
        
        private bool _disposed;

        protected override async Task OnInitializedAsync()
        {
            ViewModel.SetUserConfigurationFromPreferences();
            _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;

            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
            {
                _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;

                SetButtonClasses();
                await InvokeAsync(StateHasChanged);

            });
            
            SetButtonClasses();
            // Requests a render once the class list is set, in addition to the render Blazor
            // performs after OnInitializedAsync completes.
            await InvokeAsync(StateHasChanged);
        }

        private void SetButtonClasses()
        {
            // For example, dark mode with Classes "sticky" gives "footer-background-dark sticky
            // footer-padding". Light mode with Classes null gives two spaces followed by
            // "footer-padding".
            _classList = _activeDarkMode ? "footer-background-dark" : "";
            _classList = _classList + " " + Classes + " footer-padding" ;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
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
