/*
 * Renders a button whose classes depend on dark mode and the disabled flag. The flag is read from
 * the injected view model at init and refreshed whenever a StateHasChangedMessage arrives, which
 * also triggers a re-render through InvokeAsync. The class string is rebuilt on each call to
 * InitializeButtonClasses rather than cached, and Dispose unregisters the message handler.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public partial class CustomizedMudButton : ComponentBase, IDisposable
    {
            [Parameter]
            public EventCallback ClickEvent { get; set; }
            
            [Parameter]
            public string Label { get; set; } = "ButtonLabel";

            [Parameter]
            public string Classes { get; set; } 
            
            [Parameter] 
            public string Id { get; set; }
            
            [Parameter]
            public bool IsDisabled { get; set; }

            [Inject] 
            public MainLayoutViewModel ViewModel { get; set; }

            private bool _activeDarkMode;

            private bool _disposed; // To detect redundant calls

            protected override void OnInitialized()
            {
                // Unlike the app bar and footer, this does not reload preferences first, so it
                // reads whatever configuration the view model already holds.
                _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
                
                SubscribeToUserConfigurationChanges();
            }

            private void SubscribeToUserConfigurationChanges()
            {
     
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
            {
                _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
                await InvokeAsync(StateHasChanged);
            });

        }

            private void OnClickEvent()
            {
                // Forwards the click to the parent's callback; an EventCallback also re-renders
                // the component that receives it.
                ClickEvent.InvokeAsync();
            }

            private string InitializeButtonClasses()
            {
                // For example, dark mode with Classes "wide" and disabled gives "font-color-dark
                // wide button-disabled-dark". Light mode, not disabled, with Classes null gives a
                // single space.
                var buttonClasses = (_activeDarkMode) ? "font-color-dark" : "";
                buttonClasses = buttonClasses + " " + Classes;
                if (IsDisabled)
                {
                    buttonClasses += _activeDarkMode ? " button-disabled-dark" : " button-disabled-light";
                }
                return buttonClasses;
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
