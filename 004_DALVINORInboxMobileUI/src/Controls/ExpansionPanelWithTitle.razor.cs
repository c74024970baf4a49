using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    /// <summary>
    /// Provides a component that displays an expandable panel with a title and a list of expandable items.
    /// </summary>
    public partial class ExpansionPanelWithTitle : ComponentBase, IDisposable
    {
        #region Parameters

        /// <summary>
        /// Title of the panel.
        /// </summary>
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Expandable items.
        /// </summary>
        [Parameter]
        public List<ExpansionPanelItem> Items { get; set; }

        /// <summary>
        /// Identifier of the expandable panel.
        /// </summary>
        [Parameter]
        public int Index { get; set; }

        /// <summary>
        /// Triggered when a panel item is clicked.
        /// </summary>
        [Parameter]
        public Action OnPanelClick { get; set; }

        /// <summary>
        /// Instance of ViewModel for layout purpose.
        /// </summary>
        [Inject]
        private MainLayoutViewModel ViewModel { get; set; }

        /// <summary>
        /// Reference to interop service.
        /// </summary>
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        #endregion

        #region Privates

        /// <summary>
        /// Indicates whether the dark theme is active.
        /// </summary>
        private bool _isDark;

        /// <summary>
        /// The current font size application configuration.
        /// </summary>
        private ApplicationFontSizes _fontSize;
        #endregion

        #region LifeCycle

        /// <summary>
        /// Initializes the component.
        /// </summary>
        protected override void OnInitialized()
        {
            // Read the settings once up front so the first render already matches the user's theme
            // and font size before any message arrives.
            _isDark = ViewModel.UserApplicationConfiguration.IsDark;
            _fontSize = ViewModel.UserApplicationConfiguration.FontSize;

            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type, so initialization must not register again.
            if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, async (_, m) =>
                {
                    _isDark = ViewModel.UserApplicationConfiguration.IsDark;
                    _fontSize = ViewModel.UserApplicationConfiguration.FontSize;
                    // Messages can arrive off the renderer's thread, so the re-render is
                    // marshalled through InvokeAsync.
                    await InvokeAsync(StateHasChanged);
                });
            }
        }
        #endregion

        #region Privates

        /// <summary>
        /// Gets the CSS class for the expansion panel based on the theme.
        /// </summary>
        /// <returns>The CSS class for the expansion panel.</returns>
        private string GetExpansionPanelCssClass()
        {
            return _isDark ? "panel-dark-bg" : "panel-light-bg";
        }

        /// <summary>
        /// Gets the CSS class for the panel title based on the expanded state.
        /// </summary>
        /// <param name="isIcon">If the class name concerns the icon.</param>
        /// <param name="isExpanded">Indicates whether the panel is expanded.</param>
        /// <returns>The CSS class for the panel title.</returns>
        private string GetPanelTitleCssClasses(bool isIcon, bool isExpanded)
        {
            var result = isIcon ? "ml-auto " : "";
            // Only the text gets a font size class. The icon gets ml-auto instead, which pushes it
            // to the right edge.
            result += isIcon ? "" : $" {GetTitleFontSizeCssClass()} ";

            // A collapsed panel adds no colour class and keeps the default title colour.
            if (isExpanded && _isDark)
                result += "expanded-color-dark";
            else if (isExpanded && !_isDark)
                result += "expanded-color-light";

            return result;
        }

        /// <summary>
        /// Get content font size based on the user configuration.
        /// </summary>
        /// <returns>Content font size class.</returns>
        private string GetContentFontSizeCssClass()
        {
            // Any value outside the three known sizes falls back to medium.
            return _fontSize switch
            {
                ApplicationFontSizes.Small => "small-font-content",
                ApplicationFontSizes.Medium => "medium-font-content",
                ApplicationFontSizes.Large => "large-font-content",
                _ => "medium-font-content",
            };
        }

        /// <summary>
        /// Gets title font size based on the user configuration.
        /// </summary>
        /// <returns>Title font size class.</returns>
        private string GetTitleFontSizeCssClass()
        {
            return _fontSize switch
            {
                ApplicationFontSizes.Small => "small-font-title",
                ApplicationFontSizes.Medium => "medium-font-title",
                ApplicationFontSizes.Large => "large-font-title",
                _ => "medium-font-title",
            };
        }

        /// <summary>
        /// Handles the click event of an expandable panel item.
        /// </summary>
        /// <param name="item">The clicked panel item.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task OnExpandPanelClickedAsync(ExpansionPanelItem item)
        {
            // The state is read before the callback because the callback may change this item, and
            // it is written back afterwards so the clicked item keeps the state it had at the
            // click, whatever OnPanelClick does to the list.
            var isToggledToNext = item.IsExpanded;
            OnPanelClick?.Invoke();
            item.IsExpanded = isToggledToNext;

            if (isToggledToNext)
            {
                // The pause, in milliseconds, gives the newly expanded panel time to render before
                // scrolling. Collapsing never scrolls.
                await Task.Delay(TIME_BEFORE_SCROLL_START).ContinueWith(async _ =>
                {
                    // The selector matches the class added from item.Id in the markup, so each Id
                    // must be a valid CSS class name.
                    await JsRuntime.InvokeVoidAsync("scrollVerticallyToTop", $".{item.Id}");
                });
            }
        }
        #endregion

        #region Dispose Pattern

        /// <summary>
        /// Delay in milliseconds before scrolling an expanded panel to the top.
        /// </summary>
        private int TIME_BEFORE_SCROLL_START = 400;

        /// <summary>
        /// To detect redundant calls.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Disposes the resources used by the component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the resources used by the component.
        /// </summary>
        /// <param name="disposing">Indicates whether the method is called from the Dispose method.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Unregistering stops theme and font updates to a disposed component, rather
                    // than waiting until the weak reference is collected.
                    WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                }

                _disposed = true;
            }
        }
        #endregion
    }
}
