/*
 * Declares a component that renders nothing, since its BuildRenderTree override adds no content.
 */
using Microsoft.AspNetCore.Components;
#nullable disable
namespace DALVINOR.Inbox.Mobile.UI
{
    public class _Imports : ComponentBase
    {
        protected override void BuildRenderTree(
        global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder
        )
        {
        }
    }
}
