/*
 * Renders one dashboard tile as a button holding an icon, a MudText title and, for beta items, a
 * badge image. Styling comes from the theme and disabled parameters together with the user's font
 * size. A click is passed to the parent through OnItemClicked unless the tile is disabled. If the
 * icon fails to load, the tile switches to the layout view model's alternate icon.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Dashboard;

public class DashboardItem : LayoutComponentBase
{
    [Parameter] public bool IsDarkTheme { get; set; }
    [Parameter] public bool IsImageLoadError { get; set; }
    [Parameter] public bool IsDisabled { get; set; }
    [Parameter] public EventCallback<DashboardItemData> OnItemClicked { get; set; }
    [Parameter] public DashboardItemData DashItemDetail { get; set; }
    [Parameter] public string BadgeIcon { get; set; }
    [Inject] DashboardViewModel DashboardViewModel { get; set; }
    [Inject] MainLayoutViewModel MainLayoutViewModel { get; set; }

    /// <summary>
    /// Maps the configured font size to an icon size class; any value other than the three listed
    /// falls back to icon-medium.
    /// </summary>
    private string DashIconSizeCssClass =>
        DashboardViewModel.UserApplicationConfiguration.FontSize switch
        {
            ApplicationFontSizes.Small => "icon-small",
            ApplicationFontSizes.Medium => "icon-medium",
            ApplicationFontSizes.Large => "icon-large",
            _ => "icon-medium"
        };

    /// <summary>
    /// Changing the parameter makes the next render use AppAltIcon; the parent supplies its own
    /// value again the next time it passes parameters.
    /// </summary>
    private void OnImageLoadingError()
    {
        IsImageLoadError = true;
    }

    /// <summary>
    /// Checks IsDisabled as well as the button's disabled attribute, and does nothing when
    /// DashItemDetail is null.
    /// </summary>
    private async void OnDashboardItemClicked()
    {
        if (IsDisabled)
        {
            return;
        }

        if (DashItemDetail != null)
        {
            await OnItemClicked.InvokeAsync(DashItemDetail);
        }
    }

    /// <summary>
    /// For example, a dark theme on an enabled tile gives background-main-dark root-element-shadow,
    /// and a disabled tile drops the shadow class.
    /// </summary>
    private string GetRootCssClasses()
    {
        var rootCssClass = string.Empty;

        rootCssClass += IsDarkTheme ? "background-main-dark" : "background-main-light";

        if (!IsDisabled)
        {
            rootCssClass += " root-element-shadow";
        }

        return rootCssClass;
    }

    /// <summary>
    /// Picks one of four color classes from the theme and the disabled state; for example, light
    /// and disabled gives text-item-color-light-disabled.
    /// </summary>
    private string GetTitleCssClasses()
    {
        var titleCssClass = string.Empty;

        if (!IsDisabled)
        {
            titleCssClass += IsDarkTheme ? "text-item-color-dark" : "text-item-color-light";
        }
        else
        {
            titleCssClass += IsDarkTheme ? "text-item-color-dark-disabled" : "text-item-color-light-disabled";
        }
        
        return titleCssClass;
    }

    private string GetIconCssClasses()
    {
        if (IsDisabled)
        {
            return "dimmed-icon";
        }

        return string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "root-element " + GetRootCssClasses());
        builder.AddAttribute(2, "disabled", IsDisabled);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDashboardItemClicked));
        builder.AddAttribute(4, "b-85bqw2h0ko");

        // For example, an enabled tile with the Large font size gives child-element-img, an empty
        // icon class and icon-large, joined by spaces.
        var imageCssClass = "child-element-img " + GetIconCssClasses() + " " + DashIconSizeCssClass;

        // The alternate icon has no onerror handler, so a failing fallback image does not cause
        // another switch.
        if (IsImageLoadError)
        {
            builder.OpenElement(5, "img");
            builder.AddAttribute(6, "class", imageCssClass);
            builder.AddAttribute(7, "src", MainLayoutViewModel.AppAltIcon);
            builder.AddAttribute(8, "b-85bqw2h0ko");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(9, "img");
            builder.AddAttribute(10, "class", imageCssClass);
            builder.AddAttribute(11, "src", DashItemDetail.IconSource);
            builder.AddAttribute(12, "onerror",
                EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, OnImageLoadingError));
            builder.AddAttribute(13, "b-85bqw2h0ko");
            builder.CloseElement();
        }

        builder.OpenComponent<MudText>(14);
        builder.AddComponentParameter(15, nameof(MudText.Class), GetTitleCssClasses());
        builder.AddComponentParameter(16, nameof(MudText.Typo), Typo.h5);
        builder.AddAttribute(17, nameof(MudText.ChildContent),
            (RenderFragment)(childBuilder => childBuilder.AddContent(18, DashItemDetail.Title)));
        builder.CloseComponent();

        // The badge source comes from the BadgeIcon parameter, which Dashboard fills from
        // MenuItemBadgeIcon.
        if (DashItemDetail.IsInBetaTesting)
        {
            builder.OpenElement(19, "img");
            builder.AddAttribute(20, "class", "child-element-badge");
            builder.AddAttribute(21, "src", BadgeIcon);
            builder.AddAttribute(22, "alt", "beta");
            builder.AddAttribute(23, "b-85bqw2h0ko");
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
