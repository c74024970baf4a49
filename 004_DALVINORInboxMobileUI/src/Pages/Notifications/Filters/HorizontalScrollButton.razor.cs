/*
 * Renders a themed container holding a single icon button that scrolls the element matched by
 * ScrollableElementSelector to the right through the JavaScript function scrollToTheRightOnClick.
 * After the first render it calls addScrollEndEventListener once with the same two selectors.
 * Colours, height and font size come from the injected MainLayoutViewModel. A
 * WeakReferenceMessenger registration for StateHasChangedMessage makes the component re-render on
 * request, and Dispose removes that registration.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Notifications.Filters
{
    public class HorizontalScrollButton : ComponentBase, IDisposable
    {
        /// <summary>
        /// Used both as a class on the container and, with a leading dot, as the selector passed to
        /// both JavaScript functions, so those must stay in step.
        /// </summary>
        private const string SCROLL_RIGHT_BUTTON_CONTAINER = "scroll-button-container";
        private const string SCROLL_RIGHT_ICON = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8.59 16.59L13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41z\"/>";

        [Parameter]
        public string ScrollableElementSelector { get; set; }

        [Inject]
        private ViewModels.MainLayoutViewModel ViewModel { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// JavaScript interop needs the elements to exist in the DOM, so the listener is attached
        /// only after the first render, and only once.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await AddEventToHideScrollButtonAsync();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Registering the same recipient twice for one message type throws in
            // WeakReferenceMessenger, so the check keeps a second OnInitialized from failing.
            if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (r, m) =>
                {
                    // The message can be sent from any thread; InvokeAsync moves the re-render
                    // onto the renderer's dispatcher.
                    await InvokeAsync(StateHasChanged);
                });
            }
        }

        private string GetContainerCssClasses()
        {
            // For example, IsDark true gives "container-background-dark scroll-button-container".
            return $"{(ViewModel.UserApplicationConfiguration.IsDark ? "container-background-dark" : "container-background-light")} {SCROLL_RIGHT_BUTTON_CONTAINER}";
        }

        private string GetButtonCssClasses()
        {
            // The button colour is the inverse of the theme: dark mode gets "button-color-light".
            return $"{(ViewModel.UserApplicationConfiguration.IsDark ? "button-color-light" : "button-color-dark")} scroll-right-button";
        }

        private async Task ScrollRightOnClickAsync()
        {
            await JsRuntime.InvokeVoidAsync("scrollToTheRightOnClick", ScrollableElementSelector, $".{SCROLL_RIGHT_BUTTON_CONTAINER}");
            // Re-renders once the scroll call has returned, so that theme or height changes are
            // picked up.
            await InvokeAsync(StateHasChanged);
        }

        private async Task AddEventToHideScrollButtonAsync()
        {
            await JsRuntime.InvokeVoidAsync("addScrollEndEventListener", ScrollableElementSelector, $".{SCROLL_RIGHT_BUTTON_CONTAINER}");
        }

        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", GetContainerCssClasses());
            // For example, NavBarHeight 56 gives "height:56px;", so the container is as tall as
            // that bar.
            builder.AddAttribute(2, "style", $"height:{ViewModel.NavBarHeight}px;");
            builder.AddAttribute(3, "b-e3qdzy6c6w");

            builder.OpenComponent<CustomizedMudIconButton>(4);
            builder.AddComponentParameter(5, "Icon", SCROLL_RIGHT_ICON);
            builder.AddComponentParameter(6, "FontSize", ViewModel.UserApplicationConfiguration.FontSize);
            builder.AddComponentParameter(7, "Classes", GetButtonCssClasses());
            builder.AddComponentParameter(8, "ClickEvent", EventCallback.Factory.Create(this, ScrollRightOnClickAsync));
            builder.CloseComponent();

            builder.CloseElement();
        }
        #endregion

        #region IDisposable impl
        bool _disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated Dispose calls harmless, and the messenger is unregistered only
        /// on the disposing path.
        /// </summary>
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
        #endregion
    }
}
