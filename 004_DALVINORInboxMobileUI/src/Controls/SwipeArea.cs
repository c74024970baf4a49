/*
 * Builds a MudSwipeArea in code, passing the child content through and reducing each swipe-end
 * event to its direction for OnSwipe.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using SwipeDirection = MudBlazor.SwipeDirection;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    /// <summary>
    /// A MudSwipeArea around the child content that tells the direction of each finished swipe.
    /// </summary>
    public class SwipeArea : ComponentBase
    {
        /// <summary>
        /// Optional; with none set, swipes are ignored.
        /// </summary>
        [Parameter] public Action<SwipeDirection> OnSwipe { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSwipeArea>(0);
            // The callback is created with this component as receiver, so the component re-renders
            // after each swipe; only args.SwipeDirection is passed on.
            builder.AddComponentParameter(1, nameof(MudSwipeArea.OnSwipeEnd), EventCallback.Factory.Create<SwipeEventArgs>(this, args => OnSwipe?.Invoke(args.SwipeDirection)));
            builder.AddComponentParameter(2, nameof(MudSwipeArea.ChildContent), ChildContent);
            builder.CloseComponent();
        }
    }
}
