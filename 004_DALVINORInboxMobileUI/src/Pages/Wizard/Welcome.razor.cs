/*
 * Renders the first wizard step: a user card, a fixed welcome heading with an explanation, and a
 * features list for the current app version. The features text is fetched once from
 * ReleaseNotesViewModel during initialization and kept in a field that the render tree reads.
 * Because the fetch is asynchronous, the page can render first with that field still null and
 * render again when the task completes.
 */
using DALVINOR.Inbox.Mobile.UI.Controls;
using DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Color = MudBlazor.Color;
using System.Threading.Tasks;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Wizard;

public class Welcome : ComponentBase
{
    [Inject] public ReleaseNotesViewModel ReleaseNotesViewModel { get; set; }
    /// <summary>
    /// Holds the features text handed to FeaturesList; it stays null until OnInitializedAsync
    /// finishes.
    /// </summary>
    private string _features;

    protected override async Task OnInitializedAsync()
    {
        _features = await ReleaseNotesViewModel.GetFeaturesListForTheCurrentAppVersionAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "welcome-container");

        builder.OpenComponent<WelcomeUserCard>(2);
        builder.CloseComponent();

        builder.OpenElement(3, "section");
        builder.AddAttribute(4, "class", "content-container");

        builder.OpenComponent<MudText>(5);
        builder.AddAttribute(6, "Typo", Typo.subtitle1);
        builder.AddAttribute(7, "id", "welcome-text");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Welcome to the NEW DALVINOR Pilot Application!")));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(9);
        builder.AddAttribute(10, "Typo", Typo.body1);
        builder.AddAttribute(11, "Class", "margin-top16 margin-bottom20");
        builder.AddAttribute(12, "id", "content-text");
        builder.AddAttribute(13, "Color", Color.Tertiary);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddContent(0,
            "The following wizard will help you set up the mobile application for the first time. The setup will help you set your preferences for notifications, manage notification categories you wish to receive and dark or light mode theme for the application.")));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenElement(15, "section");
        builder.OpenComponent<FeaturesList>(16);
        // Passes whatever _features holds at render time. A render that runs before the fetch
        // completes gives FeaturesList null, and later renders give it the loaded text.
        builder.AddAttribute(17, "Features", _features);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
