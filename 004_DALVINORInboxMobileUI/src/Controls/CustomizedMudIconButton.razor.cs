/*
 * Wraps an icon button that forwards clicks to the parent's ClickEvent and maps the app's
 * font-size setting to a MudBlazor size. It holds no theme state and needs no disposal.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    public partial class CustomizedMudIconButton : ComponentBase
    {
        [Parameter]
        public EventCallback ClickEvent { get; set; }
        
        [Parameter]
        public string Classes { get; set; }

        [Parameter]
        public string Icon { get; set; }
        
        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public ApplicationFontSizes FontSize { get; set; }
            
        private void OnClickEvent()
        {
            ClickEvent.InvokeAsync();
        }

        private static MudBlazor.Size ConvertFontSizeToSize(ApplicationFontSizes applicationFontSize)
        {
            // Small and Large map directly; Medium and any other value fall through to
            // Size.Medium.
            return applicationFontSize switch
            {
                ApplicationFontSizes.Small => MudBlazor.Size.Small,
                ApplicationFontSizes.Large => MudBlazor.Size.Large,
                _ => MudBlazor.Size.Medium
            };
        }
    }
}
