using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DALVINOR.Inbox.Mobile.UI.Controls
{
    /// <summary>
    /// Shows the features of a release: the release note's HTML (sanitized by the caller) as
    /// markup. Nothing is shown while Features is null or empty.
    /// </summary>
    public class FeaturesList : ComponentBase
    {
        [Parameter] public string Features { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (string.IsNullOrEmpty(Features))
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "features-list");
            builder.AddMarkupContent(2, Features);
            builder.CloseElement();
        }
    }
}
