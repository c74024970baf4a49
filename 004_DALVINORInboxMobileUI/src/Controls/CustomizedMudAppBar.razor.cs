/*
 * Renders an app bar whose CSS classes follow the user's dark-mode setting. On init it loads the
 * saved configuration through the view model, reads IsDark, builds the class list and subscribes
 * to StateHasChangedMessage, so later theme changes rebuild the list and re-render. Dispose
 * removes that subscription.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public partial class CustomizedMudAppBar : ComponentBase, IDisposable
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Inject]
        public MainLayoutViewModel ViewModel { get; set; }

        [Parameter]
        public string DarkBackgroundClass { get; set; } = "header-background-dark";

        [Parameter]
        public string LightBackgroundClass { get; set; } = "";

        [Parameter]
        public int ElevationLevel { get; set; } = 1;

        private string _classList = string.Empty;

        private bool _activeDarkMode;
        
        private bool _disposed; // To detect redundant calls

        protected override void OnInitialized()
        {
            ViewModel.SetUserConfigurationFromPreferences();
            _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;

            // The handler rereads IsDark from the shared view model rather than from the message,
            // then rebuilds the classes before re-rendering. InvokeAsync moves the render onto the
            // component's dispatcher, because the message is handled on whatever thread sent it.
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
            {
                _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;

                SetComponentClasses();
                await InvokeAsync(StateHasChanged);
            });

            SetComponentClasses();
        }

        private void SetComponentClasses()
        {
            // Dark mode gives "custom-header header-background-dark"; light mode with the default
            // empty class gives "custom-header ".
            _classList = "custom-header ";
            _classList += _activeDarkMode ? DarkBackgroundClass : LightBackgroundClass;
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
