/*
 * Renders one external-link menu entry as a themed button that holds a MudText title and, for
 * items in beta testing, a badge image. Clicking the button hands the item's data back to the
 * parent through OnItemClicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks;

public class LinkItem : LayoutComponentBase {
    [Parameter]
    public Boolean IsDarkTheme { get; set; } = false;

    [Parameter]
    public EventCallback<NavMenuItemData> OnItemClicked { get; set; }

    [Parameter]
    public NavMenuItemData MenuItemDetail { get; set; }

    [Parameter]
    public String BadgeIcon { get; set; }

    /// <summary>
    /// Text class for the title; the button background at 34 follows the same IsDarkTheme flag, so
    /// both switch together.
    /// </summary>
    private string _textColor => 
        IsDarkTheme
            ? "menu-item-dark"
            : "menu-item-light";

    /// <summary>
    /// Passes MenuItemDetail to the parent's callback, so the parent receives which item was
    /// clicked.
    /// </summary>
    private async void OnMenuItemClicked() {
        await OnItemClicked.InvokeAsync(MenuItemDetail);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "menu-item " + (IsDarkTheme ? "background-item-dark" : "background-item-light"));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMenuItemClicked));
        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h5);
        builder.AddComponentParameter(6, "Class", _textColor);
        // The title goes in as a child render fragment. MenuItemDetail is read without a null
        // check here and at 41.
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddContent(8, MenuItemDetail.Title)));
        builder.CloseComponent();
        if (MenuItemDetail.IsInBetaTesting) {
            builder.OpenElement(9, "img");
            builder.AddAttribute(10, "class", "child-element-badge");
            // BadgeIcon is used as the image source and is only rendered for beta items.
            builder.AddAttribute(11, "src", BadgeIcon);
            builder.AddAttribute(12, "alt", "application icon");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
