/*
 * Shows a filter popover inside a MudOverlay and lists FilterItems in one of two modes chosen by
 * IsDateFilter. In date mode the list's selected value is bound, and a changed, non-null choice is
 * reported through OnFilterApplyClicked. In category mode each item click reports that item
 * through OnCalendarFilterApplyClicked. The overlay background and the close button both raise
 * OnCloseFilterClicked. The component never hides itself: visibility follows the IsFilterShown
 * parameter, so the parent must clear it.
 */
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Color = MudBlazor.Color;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Notifications.Filters
{
    public class SubFilter : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute to each section this component renders; the Mud
        /// components themselves are not given it here.
        /// </summary>
        private const string CSS_SCOPE = "b-9cn2bbtcpy";
        private const string CLOSE_ICON = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";

        #region Parameters
        [Parameter]
        public bool IsFilterShown { get; set; }

        [Parameter]
        public string FilterName { get; set; }

        [Parameter]
        public List<InnerFilter> FilterItems { get; set; }

        [Parameter]
        public object SelectedDateFilterValue { get; set; }

        [Parameter]
        public EventCallback<bool> OnCloseFilterClicked { get; set; }

        [Parameter]
        public EventCallback<object> OnFilterApplyClicked { get; set; }

        [Parameter]
        public EventCallback<InnerFilter> OnCalendarFilterApplyClicked { get; set; }

        [Parameter]
        public bool IsDateFilter { get; set; }

        [Inject]
        private ViewModelBase ViewModel { get; set; }

        /// <summary>
        /// Read once in OnInitialized, so a theme switch while this instance exists does not
        /// recolour the popover.
        /// </summary>
        bool _activeDarkMode;
        /// <summary>
        /// Last date value passed to OnFilterApplyClicked, seeded from the initial parameter;
        /// picking that same value again reports nothing.
        /// </summary>
        object _previousDateFilterValue;
        #endregion Parameters

        #region Lifecycle Methods
        protected override void OnInitialized()
        {
            _previousDateFilterValue = SelectedDateFilterValue;
            _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
        }
        #endregion Lifecycle Methods

        #region Event Methods
        private async Task OnCloseFilter()
        {
            // Only notifies the parent; nothing in this component changes IsFilterShown.
            await OnCloseFilterClicked.InvokeAsync();
        }

        private async Task OnCategoryFilterApply(InnerFilter selectedItem)
        {
            // Category choices go out through OnCalendarFilterApplyClicked and carry the
            // InnerFilter itself, not a list value.
            await OnCalendarFilterApplyClicked.InvokeAsync(selectedItem);
        }

        private async Task OnDateFilterApply(object selectedValue)
        {
            // Reports only a non-null value that differs from the last reported one. The
            // comparison is on object, so it compares references, not values.
            // SelectedDateFilterValue is updated by the SelectedValueChanged handler in
            // BuildPopover.
            if (selectedValue != null && _previousDateFilterValue != SelectedDateFilterValue)
            {
                _previousDateFilterValue = SelectedDateFilterValue;
                await OnFilterApplyClicked.InvokeAsync(selectedValue);
            }
        }
        #endregion Event Methods

        #region Rendering
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, CSS_SCOPE);

            builder.OpenComponent<MudOverlay>(2);
            builder.AddComponentParameter(3, "Visible", IsFilterShown);
            // Clicking the darkened background closes the filter just as the close button does.
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseFilter));
            builder.AddComponentParameter(5, "DarkBackground", true);
            // The popover is passed as the overlay's ChildContent, so it is rendered by MudOverlay
            // rather than directly in this section.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildPopover);
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildPopover(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "section");
            // For example, dark mode gives "popover-container sub-filter-background-dark".
            builder.AddAttribute(8, "class", "popover-container " + (_activeDarkMode ? "sub-filter-background-dark" : "sub-filter-background-light"));
            builder.AddAttribute(9, "id", "filters-overlay");
            builder.AddAttribute(10, CSS_SCOPE);

            builder.OpenElement(11, "section");
            builder.AddAttribute(12, "class", "popover-header");
            builder.AddAttribute(13, CSS_SCOPE);

            builder.OpenComponent<MudText>(14);
            builder.AddComponentParameter(15, "id", "filter-name");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(nameBuilder => nameBuilder.AddContent(17, FilterName)));
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(19);
            builder.AddComponentParameter(20, "Icon", CLOSE_ICON);
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseFilter));
            builder.AddComponentParameter(22, "id", "close-filters-button");
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MudDivider>(24);
            builder.CloseComponent();

            builder.OpenElement(26, "section");
            builder.AddAttribute(27, "class", "popover-content");
            builder.AddAttribute(28, "id", "filters-list");
            builder.AddAttribute(29, CSS_SCOPE);

            // The two branches use different sequence numbers (30 onward and 45 onward), so
            // switching IsDateFilter makes the diff replace the list rather than update it.
            if (IsDateFilter)
            {
                builder.OpenComponent<MudList<object>>(30);
                builder.AddComponentParameter(31, "Color", Color.Default);
                builder.AddComponentParameter(32, "Clickable", true);
                // The highlighted item comes from this parameter, matched against each item's
                // Value.
                builder.AddComponentParameter(34, "SelectedValue", SelectedDateFilterValue);
                // The parameter is written locally so OnDateFilterApply compares against the newly
                // selected value. A parent re-render that passes the parameter replaces it again.
                builder.AddComponentParameter(35, "SelectedValueChanged", EventCallback.Factory.Create<object>(this, value =>
                {
                    SelectedDateFilterValue = value;
                    return OnDateFilterApply(value);
                }));
                builder.AddAttribute(36, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    // FilterItems must be non-null whenever this content renders; an empty list
                    // renders a list with no items.
                    foreach (InnerFilter filter in FilterItems)
                    {
                        listBuilder.OpenComponent<MudListItem<object>>(37);
                        listBuilder.AddComponentParameter(38, "Class", "list-item");
                        listBuilder.AddComponentParameter(39, "Text", filter.Text);
                        // Value is boxed to object to match MudListItem<object>; it is the value
                        // SelectedValueChanged later hands back.
                        listBuilder.AddComponentParameter(40, "Value", (object)filter.Value);
                        listBuilder.AddComponentParameter(41, "IconColor", Color.Primary);
                        listBuilder.AddComponentParameter(42, "DisableRipple", true);
                        listBuilder.AddComponentParameter(43, "Icon", filter.Icon);
                        // Every item gets the same id, in both modes.
                        listBuilder.AddComponentParameter(44, "id", "filter-item");
                        listBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            else
            {
                // This list has no SelectedValue binding; a choice is reported only through each
                // item's click callback.
                builder.OpenComponent<MudList<object>>(45);
                builder.AddComponentParameter(46, "Color", Color.Default);
                builder.AddComponentParameter(47, "Clickable", true);
                builder.AddAttribute(48, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    foreach (InnerFilter item in FilterItems)
                    {
                        listBuilder.OpenComponent<MudListItem<object>>(49);
                        listBuilder.AddComponentParameter(50, "Class", "list-item");
                        listBuilder.AddComponentParameter(51, "Text", item.Text);
                        listBuilder.AddComponentParameter(52, "Value", (object)item.Value);
                        listBuilder.AddComponentParameter(53, "IconColor", Color.Primary);
                        listBuilder.AddComponentParameter(54, "Icon", item.Icon);
                        listBuilder.AddComponentParameter(55, "DisableRipple", true);
                        listBuilder.AddComponentParameter(56, "id", "filter-item");
                        // The foreach variable is fresh on each iteration, so each callback passes
                        // the item it was built from.
                        listBuilder.AddComponentParameter(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCategoryFilterApply(item)));
                        listBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            // Closes the content section and then the popover section, the reverse of the order
            // they were opened.
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion Rendering
    }
}
