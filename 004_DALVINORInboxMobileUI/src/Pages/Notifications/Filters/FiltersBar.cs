/*
 * Renders the notification filter bar: three toggle chips (Important, Unread, Flagged), two
 * drop-down chips that open Category and Date panels, and a Clear Filters button. Each choice is
 * saved to app preferences as it changes, so OnInitialized can restore the bar from those same
 * keys. Selected chips, checked categories and the chosen date each raise their own parameter
 * callback so the parent can refilter. Category items load asynchronously after the first render
 * and are matched against the saved ids only once loaded. Messenger subscriptions let outside code
 * push new chip selections or a theme change, and Dispose removes them.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Extensions;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using Size = MudBlazor.Size;
using Color = MudBlazor.Color;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace DALVINOR.Inbox.Mobile.UI.Pages.Notifications.Filters
{
    /// <summary>
    /// Implements IDisposable so the messenger registrations made in OnInitialized are removed when
    /// the component leaves the page.
    /// </summary>
    public class FiltersBar : ComponentBase, IDisposable
    {
        [Inject] private IPreferencesService PreferencesService { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private ViewModelBase ViewModel { get; set; }
        [Inject] private MainLayoutViewModel MainLayoutViewModel { get; set; }
        [Inject] private NotificationListViewModel NotificationListViewModel { get; set; }


        /// <summary>
        /// Raised with the chip selection after it changes, whether from a chip tap, an external
        /// message or Clear Filters.
        /// </summary>
        [Parameter] public EventCallback<List<NotificationsFilterType>> OnSelectedFilterClicked { get; set; }
        [Parameter] public EventCallback<List<string>> OnCategoryFilterApplied { get; set; }
        [Parameter] public EventCallback<DateFilter> OnDateFilterApplied { get; set; }
        /// <summary>
        /// Raised by Clear Filters only when no chip was selected; otherwise the parent receives an
        /// empty OnSelectedFilterClicked list.
        /// </summary>
        [Parameter] public EventCallback OnClearFiltersClicked { get; set; }

        /// <summary>
        /// Holds boxed NotificationsFilterType values, the same values the chips carry, so the chip
        /// set can match them; it is both the bound selection and the persisted one.
        /// </summary>
        private ICollection<object> _selectedFilterValues = new Collection<object>();

        /// <summary>
        /// Filled asynchronously from the stored notification categories; a non-empty Icon marks an
        /// item as checked.
        /// </summary>
        private List<InnerFilter> _categoryFilterItems = new List<InnerFilter>();
        private readonly List<InnerFilter> _dateFilterItems = new List<InnerFilter>()
        {
            new()
            {
                Text = EnumUtilities.GetDescription(DateFilter.AnyTime),
                Value = DateFilter.AnyTime
            },
            new()
            {
                Text = EnumUtilities.GetDescription(DateFilter.Today),
                Value = DateFilter.Today
            },
            new()
            {
                Text = EnumUtilities.GetDescription(DateFilter.ThisWeek),
                Value = DateFilter.ThisWeek
            },
            new()
            {
                Text = EnumUtilities.GetDescription(DateFilter.ThisMonth),
                Value = DateFilter.ThisMonth
            },
            new()
            {
                Text = EnumUtilities.GetDescription(DateFilter.Last6Months),
                Value = DateFilter.Last6Months
            }
        };

        private const string FILTER_LAYER_CSS_CLASS = "filter-layer";
        private const string CHECKED_MARK_ICON = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.2L4.8 12l-1.4 1.4L9 19 21 7l-1.4-1.4L9 16.2z\"/>";
        private const string DROP_DOWN_ARROW_ICON = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5H7z\"/>";
        /// <summary>
        /// Drive the colour of the Category and Date drop-down chips: Default while in the default
        /// state, Primary when a filter is active.
        /// </summary>
        private bool _isDefaultCategoryState = true;
        private bool _isDefaultDateState = true;
        private bool _activeDarkMode;
        private bool _disposed;

        /// <summary>
        /// Receives the values of category items left unchecked; CategoryFilterApplied and
        /// SetInitialStateOfCategoryFilter keep it in step with the icons.
        /// </summary>
        private List<object> _unSelectedCategoryFilterValues = new();

        /// <summary>
        /// Boxed DateFilter of the checked date item, passed to the date panel as its selection.
        /// </summary>
        private object _selectedDateFilterValue;
        private bool _isDateFilterShown;
        private bool _isCategoryFilterShown;

        /// <summary>
        /// Chip selections and the date choice are restored synchronously here; category state is
        /// restored later, once GetCategoriesAsync has loaded the items.
        /// </summary>
        protected override void OnInitialized()
        {
            // Not awaited, so initialization continues while categories load; the method rerenders
            // by itself when done.
            _ = GetCategoriesAsync();
            _activeDarkMode = ViewModel.UserApplicationConfiguration.IsDark;
            GetSavedFilters();
            GetDateSubFilter();
            SubscribeToExternalFiltersChanges();
        }

        private string InitializeCssClasses()
        {
            // Example: with dark mode on this yields "filter-chips-container
            // filter-background-dark".
            return "filter-chips-container " + (_activeDarkMode ? "filter-background-dark" : "filter-background-light");
        }

        private Size GetFontSize()
        {
            // One size derived from the user's configured font size, reused for the chips, the
            // drop-down arrow icon and the Clear Filters button.
            return ButtonSizeUtilities.GetCounterSizeByFontSize(ViewModel.UserApplicationConfiguration.FontSize);
        }

        private async Task GetCategoriesAsync()
        {
            // Categories flagged as deleted are skipped, so they never appear in the panel or in
            // the rebuilt list of checked ids.
            foreach (DataSyncNotificationCategoryDto category in 
                     (await ViewModel.GetAllNotificationCategoriesFromAppPreferencesAsync()).Where(category => !category.Deleted))
            {
                _categoryFilterItems.Add(new InnerFilter
                {
                    Text = category.Name,
                    Value = category.Id
                });
            }

            // Saved category choices can only be applied after the items exist, which is why this
            // runs here and not in OnInitialized.
            GetCategorySubFilter();
            // InvokeAsync keeps the rerender on the renderer's context, because the code after the
            // await may resume elsewhere.
            await InvokeAsync(StateHasChanged);
        }

        private void GetSavedFilters()
        {
            // An empty string, whether never saved or reset, leaves the selection as it is.
            string selectedFiltersJson = PreferencesService.GetFromDefault<string>("selectedFilters", "");
            if (!string.IsNullOrEmpty(selectedFiltersJson))
            {
                // Values are read back as NotificationsFilterType and boxed into objects so they
                // match the chip values in the chip set.
                List<object> filterValues = JsonConvert.DeserializeObject<List<NotificationsFilterType>>(selectedFiltersJson)
                    .Cast<object>().Select(item => item).ToList();

                _selectedFilterValues = filterValues;
            }
        }

        private void GetCategorySubFilter()
        {
            // Despite the field name, this preference holds the ids of checked categories; an
            // empty string means no category filter.
            string unSelectedCategoryFilterValuesJson = PreferencesService.GetFromDefault<string>("selectedCategorySubFilter", string.Empty);
            if (string.IsNullOrEmpty(unSelectedCategoryFilterValuesJson))
            {
                SetInitialStateOfCategoryFilter();
                return;
            }

            List<string> selectedCategoriesId = JsonConvert.DeserializeObject<List<string>>(unSelectedCategoryFilterValuesJson);
            // Non-default is decided from the stored ids themselves, so any stored id keeps the
            // chip highlighted even if no loaded item matches it.
            _isDefaultCategoryState = !selectedCategoriesId.Any();
            _categoryFilterItems.ForEach(c =>
            {
                // Stored ids are checked; every other item is cleared and recorded as unselected.
                if (selectedCategoriesId.Contains<object>(c.Value))
                {
                    c.Icon = CHECKED_MARK_ICON;
                    return;
                }

                c.Icon = string.Empty;
                _unSelectedCategoryFilterValues.Add(c.Value);
            });
        }

        private void GetDateSubFilter()
        {
            // The default of 0 selects position 0, which is AnyTime, so a fresh install starts
            // unfiltered.
            int selectedDateFilterValue = PreferencesService.GetFromDefault<int>("selectedDateSubFilter", 0);
            // The stored number is used both as a list position and as a DateFilter value. The
            // order of _dateFilterItems must therefore match the enum's numeric values, with AnyTime
            // at position 0. A stored number outside 0..4 throws when indexed.
            _isDefaultDateState = (int)_dateFilterItems[0].Value == (int)_dateFilterItems[selectedDateFilterValue].Value;
            // Only the restored item gets the icon; the others keep their initial empty icon.
            _dateFilterItems[selectedDateFilterValue].Icon = CHECKED_MARK_ICON;
            _selectedDateFilterValue = _dateFilterItems[selectedDateFilterValue].Value;
        }

        private void SubscribeToExternalFiltersChanges()
        {
            // Lets other code change the chip selection: the sender saves the new list under
            // "selectedFilters", and this handler reloads it from there.
            WeakReferenceMessenger.Default.Register<ExternalFilterChangesMessage>(this,
                async (r, s) =>
                {
                    GetSavedFilters();
                    // Reported as a chip change, so the list follows (MudBlazor 7's chip set no
                    // longer reports a selection set by its parent).
                    await InvokeAsync(() => SelectedFilterClicked(_selectedFilterValues.ToList()));
                    await InvokeAsync(StateHasChanged);
                });

            // WeakReferenceMessenger throws when one recipient registers twice for one message
            // type, so this registration is guarded.
            if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this,
                    async (r, m) =>
                    {
                        // Later theme changes are read from MainLayoutViewModel, while the first
                        // value came from ViewModel in OnInitialized.
                        _activeDarkMode = MainLayoutViewModel.UserApplicationConfiguration.IsDark;
                        await InvokeAsync(StateHasChanged);
                    });
            }
        }

        private async Task SelectedFilterClicked(IReadOnlyCollection<object> selectedFilters)
        {
            // Copied into a new list so the stored selection does not share the collection passed
            // in by the chip set.
            _selectedFilterValues = selectedFilters.ToList();
            string selectedFiltersJson = JsonConvert.SerializeObject(_selectedFilterValues);
            PreferencesService.SetToDefault("selectedFilters", selectedFiltersJson);

            // An empty selection replaces the "[]" just saved with an empty string, the same value
            // a fresh install has.
            if (!selectedFilters.Any())
            {
                SetInitialStateOfImportantUnreadFlaggedFilters();
            }

            // The cast holds because every chip's Value is a NotificationsFilterType.
            List<NotificationsFilterType> selectedFilterTypes = selectedFilters
                .Cast<NotificationsFilterType>()
                .ToList();

            await OnSelectedFilterClicked.InvokeAsync(selectedFilterTypes);
        }

        private async Task OnCategoryFilterClicked()
        {
            // Each call flips visibility, so the same method both opens the panel from its chip
            // and closes it from the panel's close callback.
            _isCategoryFilterShown = !_isCategoryFilterShown;
            await ChangeScrollStatus(_isCategoryFilterShown);
        }

        private async Task OnDateFilterClicked()
        {
            _isDateFilterShown = !_isDateFilterShown;
            await ChangeScrollStatus(_isDateFilterShown);
        }

        /// <summary>
        /// Locks page scrolling while a panel is open and unlocks it when it closes, through
        /// JavaScript functions called by name.
        /// </summary>
        private async Task ChangeScrollStatus(bool isLocked)
        {
            if (isLocked)
            {
                await JsRuntime.InvokeVoidAsync("lockScroll", "body", "block-scroll");
                return;
            }

            await JsRuntime.InvokeVoidAsync("unlockScroll", "body", "block-scroll");
        }

        /// <summary>
        /// Toggles one category: an item with no icon becomes checked, a checked item becomes
        /// unchecked. Example: with A, B and C all unchecked, tapping B checks it, so the list sent
        /// is ["B"], the chip turns Primary and ["B"] is saved; tapping B again sends an empty list
        /// and saves an empty string.
        /// </summary>
        private async Task CategoryFilterApplied(InnerFilter unSelectedItem)
        {
            if (string.IsNullOrEmpty(unSelectedItem.Icon))
            {
                _categoryFilterItems.Find(s => s.Value == unSelectedItem.Value).Icon = CHECKED_MARK_ICON;
                _unSelectedCategoryFilterValues.Remove(unSelectedItem.Value);
            }
            else
            {
                _categoryFilterItems.Find(s => s.Value == unSelectedItem.Value).Icon = string.Empty;
                _unSelectedCategoryFilterValues.Add(unSelectedItem.Value);
            }

            // The checked ids are rebuilt from the icons rather than the tapped item alone, so the
            // callback always receives the full set.
            List<string> selectedCategoriesId = new List<string>();
            _categoryFilterItems.ForEach(c =>
            {
                if (!string.IsNullOrEmpty(c.Icon))
                {
                    selectedCategoriesId.Add((string)c.Value);
                }
            });

            _isDefaultCategoryState = !selectedCategoriesId.Any();
            SaveCategorySubFilter(selectedCategoriesId);
            // Rerenders before notifying the parent so the chip colour and checks update even if
            // the parent's handler takes time.
            await InvokeAsync(StateHasChanged);

            await OnCategoryFilterApplied.InvokeAsync(selectedCategoriesId);
        }

        private void SaveCategorySubFilter(List<string> selectedCategoriesId)
        {
            // With nothing checked the preference is reset to an empty string rather than "[]",
            // which GetCategorySubFilter reads as the initial state.
            if (_isDefaultCategoryState)
            {
                PreferencesService.SetToDefault<string>("selectedCategorySubFilter", "");
                return;
            }

            string selectedCategoriesIdJson = JsonConvert.SerializeObject(selectedCategoriesId);
            PreferencesService.SetToDefault<string>("selectedCategorySubFilter", selectedCategoriesId.Any() ? selectedCategoriesIdJson : "");
        }

        /// <summary>
        /// Exactly one date can be checked, so all icons are cleared before the chosen one is
        /// marked.
        /// </summary>
        private async Task DateFilterApplied(object selectedValue)
        {
            _dateFilterItems.ForEach(s => s.Icon = string.Empty);
            _dateFilterItems.Find(s => s.Value == selectedValue).Icon = CHECKED_MARK_ICON;
            _selectedDateFilterValue = selectedValue;
            _isDefaultDateState = _selectedDateFilterValue == (object)_dateFilterItems[0].Value;
            // Stored as the enum's number, which GetDateSubFilter later reads back as a list
            // position.
            PreferencesService.SetToDefault("selectedDateSubFilter", (int)_selectedDateFilterValue);

            await OnDateFilterApplied.InvokeAsync((DateFilter)_selectedDateFilterValue);
        }

        /// <summary>
        /// Resets category and date state and their preferences, but does not raise
        /// OnCategoryFilterApplied or OnDateFilterApplied; the parent learns of the reset through
        /// one of the two callbacks below.
        /// </summary>
        private async Task ClearFiltersClicked()
        {
            SetInitialStateOfCategoryFilter();
            SetInitialStateOfDateFilter();
            NotificationListViewModel.ResetFilters();

            // OnClearFiltersClicked is raised only when no important, unread or flagged chip was
            // selected. Otherwise the emptied chip selection is reported as a chip change (which
            // MudBlazor 7's chip set no longer does for a selection set by its parent).
            if (_selectedFilterValues.Count == 0)
            {
                await OnClearFiltersClicked.InvokeAsync();
                return;
            }

            // An empty selection also clears the "selectedFilters" preference, through
            // SelectedFilterClicked.
            await SelectedFilterClicked([]);
        }

        private void SetInitialStateOfImportantUnreadFlaggedFilters()
        {
            // A new empty collection is assigned so the chip set binds to a cleared selection on
            // the next render.
            _selectedFilterValues = new Collection<object>();
            PreferencesService.SetToDefault("selectedFilters", "");
        }

        private void SetInitialStateOfCategoryFilter()
        {
            _categoryFilterItems.ForEach(c => c.Icon = string.Empty);
            // Also cleared: items are not added here, so they are not recorded as unselected.
            _unSelectedCategoryFilterValues.Clear();
            PreferencesService.SetToDefault<string>("selectedCategorySubFilter", "");
            _isDefaultCategoryState = true;
        }

        private void SetInitialStateOfDateFilter()
        {
            _dateFilterItems.ForEach(s => s.Icon = string.Empty);
            // Position 0 is AnyTime, the unfiltered date choice.
            _dateFilterItems[0].Icon = CHECKED_MARK_ICON;
            _selectedDateFilterValue = _dateFilterItems[0].Value;
            // 0 is the position of AnyTime, the same value GetDateSubFilter falls back to.
            PreferencesService.SetToDefault("selectedDateSubFilter", 0);
            _isDefaultDateState = true;
        }

        /// <summary>
        /// Standard dispose pattern; the flag in Dispose(bool) makes repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Both message types are removed so that neither handler runs for a component
                    // that has left the page.
                    WeakReferenceMessenger.Default.Unregister<ExternalFilterChangesMessage>(this);
                    WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Layout: an outer section sized to the nav bar holds a scrollable "filter-layer" section
        /// with the chip set, the drop-down chips and the clear button, followed by a horizontal
        /// scroll button. The two panels are rendered after the outer section and always exist;
        /// their IsFilterShown value decides visibility.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", InitializeCssClasses());
            builder.AddAttribute(2, "style", $"height: {MainLayoutViewModel.NavBarHeight}px;");
            builder.AddAttribute(3, "id", "filters-bar");

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", FILTER_LAYER_CSS_CLASS);

            // Multi-selection chip set whose selection is bound to _selectedFilterValues; changes
            // come back through SelectedFilterClicked.
            builder.OpenComponent<MudChipSet<object>>(6);
            builder.AddComponentParameter(7, "SelectionMode", MudBlazor.SelectionMode.MultiSelection);
            builder.AddComponentParameter(8, "Filter", true);
            builder.AddComponentParameter(9, "SelectedValues", _selectedFilterValues);
            builder.AddComponentParameter(10, "SelectedValuesChanged",
                EventCallback.Factory.Create<IReadOnlyCollection<object>>(this, SelectedFilterClicked));
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(chipSetBuilder =>
            {
                chipSetBuilder.OpenComponent<MudStack>(0);
                chipSetBuilder.AddComponentParameter(1, "Row", true);
                chipSetBuilder.AddComponentParameter(2, "Spacing", 0);
                chipSetBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    RenderSelectableChip(stackBuilder, 0, NotificationsFilterType.Important, "important-filter");
                    RenderSelectableChip(stackBuilder, 1, NotificationsFilterType.Unread, "unread-filter");
                    RenderSelectableChip(stackBuilder, 2, NotificationsFilterType.Flagged, "flagged-filter");
                }));
                chipSetBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The drop-down chips sit outside the chip set, so tapping them opens a panel instead
            // of changing the chip selection.
            builder.OpenComponent<MudStack>(12);
            builder.AddComponentParameter(13, "Row", true);
            builder.AddComponentParameter(14, "Spacing", 0);
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                RenderDropDownChip(stackBuilder, 0, NotificationsFilterType.Category, _isDefaultCategoryState,
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnCategoryFilterClicked), "category-filter");
                RenderDropDownChip(stackBuilder, 1, NotificationsFilterType.Date, _isDefaultDateState,
                    EventCallback.Factory.Create<MouseEventArgs>(this, OnDateFilterClicked), "date-filter");
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(16);
            builder.AddComponentParameter(17, "Row", true);
            builder.AddComponentParameter(18, "Spacing", 0);
            builder.AddComponentParameter(19, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenElement(0, "section");
                stackBuilder.AddAttribute(1, "class", "clear-filters-button");
                stackBuilder.OpenComponent<MudButton>(2);
                stackBuilder.AddComponentParameter(3, "Variant", Variant.Text);
                stackBuilder.AddComponentParameter(4, "Size", GetFontSize());
                stackBuilder.AddComponentParameter(5, "DisableRipple", true);
                stackBuilder.AddComponentParameter(6, "Color", Color.Primary);
                stackBuilder.AddComponentParameter(7, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, ClearFiltersClicked));
                stackBuilder.AddComponentParameter(8, "id", "clear-filters-button");
                stackBuilder.AddComponentParameter(9, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(0, "Clear Filters");
                }));
                stackBuilder.CloseComponent();
                stackBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<HorizontalScrollButton>(20);
            // The selector is built from the same constant as the inner section's class, so the
            // button scrolls that section.
            builder.AddComponentParameter(21, "ScrollableElementSelector", "." + FILTER_LAYER_CSS_CLASS);
            builder.CloseComponent();

            builder.CloseElement();

            // Category panel: a tap on an item goes to CategoryFilterApplied, and closing toggles
            // visibility through OnCategoryFilterClicked.
            builder.OpenComponent<SubFilter>(22);
            builder.AddComponentParameter(23, "FilterItems", _categoryFilterItems);
            builder.AddComponentParameter(24, "IsFilterShown", _isCategoryFilterShown);
            // The bool passed by the panel is not used; the handler only flips visibility.
            builder.AddComponentParameter(25, "OnCloseFilterClicked",
                EventCallback.Factory.Create<bool>(this, OnCategoryFilterClicked));
            builder.AddComponentParameter(26, "OnCalendarFilterApplyClicked",
                EventCallback.Factory.Create<InnerFilter>(this, CategoryFilterApplied));
            builder.AddComponentParameter(27, "FilterName", EnumUtilities.GetDescription(NotificationsFilterType.Category));
            builder.AddComponentParameter(28, "IsDateFilter", false);
            builder.CloseComponent();

            // Date panel: it also receives the current date value, and its apply callback is
            // OnFilterApplyClicked, wired to DateFilterApplied.
            builder.OpenComponent<SubFilter>(29);
            builder.AddComponentParameter(30, "FilterItems", _dateFilterItems);
            builder.AddComponentParameter(31, "SelectedDateFilterValue", _selectedDateFilterValue);
            builder.AddComponentParameter(32, "IsFilterShown", _isDateFilterShown);
            builder.AddComponentParameter(33, "OnCloseFilterClicked",
                EventCallback.Factory.Create<bool>(this, OnDateFilterClicked));
            builder.AddComponentParameter(34, "OnFilterApplyClicked",
                EventCallback.Factory.Create<object>(this, DateFilterApplied));
            builder.AddComponentParameter(35, "FilterName", EnumUtilities.GetDescription(NotificationsFilterType.Date));
            builder.AddComponentParameter(36, "IsDateFilter", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Regions let each chip use sequence numbers starting at 0; the region number keeps
        /// sibling chips apart in the render tree.
        /// </summary>
        private void RenderSelectableChip(RenderTreeBuilder builder, int region, NotificationsFilterType filterType, string id)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<MudChip<object>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            builder.AddComponentParameter(2, "Color", Color.Default);
            builder.AddComponentParameter(3, "SelectedColor", Color.Primary);
            builder.AddComponentParameter(4, "Size", GetFontSize());
            builder.AddComponentParameter(5, "DisableRipple", true);
            builder.AddComponentParameter(6, "Text", EnumUtilities.GetDescription(filterType));
            // The enum is boxed into the object the chip set collects, which is the form
            // SelectedFilterClicked casts back.
            builder.AddComponentParameter(7, "Value", filterType);
            builder.AddComponentParameter(8, "id", id);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderDropDownChip(RenderTreeBuilder builder, int region, NotificationsFilterType filterType,
            bool isDefaultState, EventCallback<MouseEventArgs> onClick, string id)
        {
            builder.OpenRegion(region);
            builder.OpenComponent<MudChip<object>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Outlined);
            // Primary marks an active category or date filter, taken from the default-state flags.
            builder.AddComponentParameter(2, "Color", isDefaultState ? Color.Default : Color.Primary);
            builder.AddComponentParameter(3, "Size", GetFontSize());
            builder.AddComponentParameter(4, "DisableRipple", true);
            builder.AddComponentParameter(5, "Class", "chip-right-icon");
            builder.AddComponentParameter(6, "Value", filterType);
            builder.AddComponentParameter(7, "OnClick", onClick);
            builder.AddComponentParameter(8, "id", id);
            // Custom content puts the label text before a drop-down arrow icon, laid out by the
            // "chip-right-icon" classes.
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(chipBuilder =>
            {
                chipBuilder.OpenElement(0, "div");
                chipBuilder.AddAttribute(1, "class", "chip-right-icon-text");
                chipBuilder.AddContent(2, EnumUtilities.GetDescription(filterType));
                chipBuilder.CloseElement();
                chipBuilder.OpenComponent<MudIcon>(3);
                chipBuilder.AddComponentParameter(4, "Icon", DROP_DOWN_ARROW_ICON);
                chipBuilder.AddComponentParameter(5, "Size", GetFontSize());
                chipBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
