/*
 * Renders the appearance step of the setup wizard: a heading, the SelectAppTheme control, a
 * divider and the SelectAppFontSize control, stacked in that order inside one section. It holds no
 * state of its own; the child controls carry the actual choices.
 */
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Wizard;
public class Preferences : ComponentBase
{
    [Inject] WizardViewModel ViewModel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "preferences-container");

        builder.OpenComponent<MudText>(2);
        builder.AddAttribute(3, "Typo", Typo.h4);
        builder.AddAttribute(4, "id", "setup-text");
        // The heading text is passed as a ChildContent render fragment, which is how MudText
        // receives its body when it is built in code rather than in markup.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Set up the appearance")));
        builder.CloseComponent();

        builder.OpenComponent<SelectAppTheme>(6);
        builder.CloseComponent();

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "divider-container");
        builder.OpenComponent<CustomizedMudDivider>(9);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<SelectAppFontSize>(10);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
