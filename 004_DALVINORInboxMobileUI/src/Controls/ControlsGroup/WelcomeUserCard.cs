/*
 * Shows the greeting card in the settings section: an avatar with the user's abbreviation, a "Hi"
 * heading with the first name, and a fixed setup line. Both values are read from preferences once
 * in OnInitialized and kept in a UserDetails instance, which BuildRenderTree reads on each render.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Controls.ControlsGroup;

/// <summary>
/// This class defines the WelcomeUserCard component.
/// This component is used to display the welcome message to the user in Settings section.
/// </summary>
public class WelcomeUserCard : ComponentBase
{
    #region Injected Props

    [Inject] private IPreferencesService PreferencesService { get; set; }

    #endregion

    #region Variable Definitions

    private UserDetails _userDetails;
    private const string LETS_SETUP_TEXT = "Let's set up your space.";

    #endregion

    #region Overridden Methods

    protected override void OnInitialized()
    {
        // The values are read only here, so later preference changes appear only when the
        // component is initialized again. Each call passes a fallback literal as its second
        // argument.
        _userDetails = new UserDetails
        {
            Abbreviation = PreferencesService.GetFromDefault("userAbbreviation", "FJ"),
            FirstName = PreferencesService.GetFromDefault("userFirstName", "userFirstName")
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "card-container");

        builder.OpenComponent<MudPaper>(2);
        // Square turns off MudPaper's rounded corners.
        builder.AddComponentParameter(3, "Square", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudAvatar>(5);
            paper.AddComponentParameter(6, "Color", MudBlazor.Color.Primary);
            paper.AddComponentParameter(7, "id", "user-avatar");
            paper.AddAttribute(8, "ChildContent", (RenderFragment)(avatar =>
            {
                avatar.AddContent(9, _userDetails.Abbreviation);
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(10);
            paper.AddComponentParameter(11, "Typo", Typo.h2);
            paper.AddComponentParameter(12, "Class", "margin-top13 margin-bottom4");
            paper.AddComponentParameter(13, "id", "greeting-text");
            paper.AddAttribute(14, "ChildContent", (RenderFragment)(greeting =>
            {
                // Three content nodes produce "Hi ", the first name and "!", which render as one
                // line of text.
                greeting.AddContent(15, "Hi ");
                greeting.AddContent(16, _userDetails.FirstName);
                greeting.AddContent(17, "!");
            }));
            paper.CloseComponent();

            paper.OpenComponent<MudText>(18);
            paper.AddComponentParameter(19, "Typo", Typo.body1);
            paper.AddComponentParameter(20, "id", "lets-setup-text");
            paper.AddComponentParameter(21, "Color", MudBlazor.Color.Tertiary);
            paper.AddAttribute(22, "ChildContent", (RenderFragment)(setup =>
            {
                setup.AddContent(23, LETS_SETUP_TEXT);
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    #endregion
}
