/*
 * Animates the control's own height, a grid row, two grid column widths and the sort button's
 * visibility to match the bound PresentationState. The animation runs when that property changes
 * and whenever the user configuration changes. Every run first cancels the previous one under the
 * shared ANIMATION_KEY. Separately, the view model's IsSortingButtonHighlighted flag decides which
 * theme icon the sort button is bound to.
 */
using System.ComponentModel;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Models;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public partial class NavigationCluster
{
    const string ANIMATION_KEY = "ANIMATION_KEY";
    public static readonly BindableProperty PresentationStateProperty =
        BindableProperty.Create(nameof(PresentationState), typeof(DocumentListPageState),
            typeof(NavigationCluster), DocumentListPageState.Default, BindingMode.OneWay);

    public DocumentListPageState PresentationState
        { get => (DocumentListPageState)GetValue(PresentationStateProperty); set => SetValue(PresentationStateProperty, value); }

    public DocumentsListViewModel? ViewModel => BindingContext as DocumentsListViewModel;
    
    public NavigationCluster()
    {
        InitializeComponent();

        searchBar.PropertyChanged += OnSearchBarPropertyChanged;

        // Removing before adding keeps this instance's handler attached to the configuration event
        // at most once.
        UserConfig.Default.OnUserConfigurationChanged -= OnUserConfigurationChanged;
        UserConfig.Default.OnUserConfigurationChanged += OnUserConfigurationChanged;
    }

    void OnUserConfigurationChanged(UserConfiguration configuration)
    {
        AnimatePositions(PresentationState);
    }

    void OnSearchBarPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
     
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Only PresentationState changes start an animation; other property changes just pass to
        // the base class.
        if (propertyName == PresentationStateProperty.PropertyName)
        {
            AnimatePositions(PresentationState);
        }
    }

    void AnimatePositions(DocumentListPageState controlState)
    {
        // Before the control is loaded, state changes are not animated here.
        if (!IsLoaded)
        {
            return;
        }

        // Cancelling the running animation lets the new one start from whatever sizes the
        // interrupted one reached, because the start values below are read from the current sizes.
        this.AbortAnimation(ANIMATION_KEY);

        // These values apply to any state other than the three handled below: every size goes to 0
        // and sorting stays visible.
        int controlMoveDistance = 0;
        int navigationHeaderHeight = 0;
        int searchBarHeight = 0;
        int backbuttonWidth = 0;
        bool arrowSortingIsVisible = true;

        if (controlState == DocumentListPageState.Default)
        {
            controlMoveDistance = 72;
            navigationHeaderHeight = 0;
            searchBarHeight = 0;
            backbuttonWidth = 40;

            // Dispatch queues this change on the dispatcher, so it is applied after this method
            // returns. Only the navigation state gives the shadow grid a height of 2.
            Dispatcher.Dispatch(() => HackShadowGrid.HeightRequest = 0);
        }

        if (controlState == DocumentListPageState.NavigaionEnabled)
        {
            controlMoveDistance = 120;
            navigationHeaderHeight = 48;
            searchBarHeight = 0;
            backbuttonWidth = 40;


            Dispatcher.Dispatch(() => HackShadowGrid.HeightRequest = 2);
        }

        if (controlState == DocumentListPageState.SearchEnabled)
        {
            controlMoveDistance = 72;
            navigationHeaderHeight = 0;
            searchBarHeight = 40;
            backbuttonWidth = 0;
            arrowSortingIsVisible = false;

            Dispatcher.Dispatch(() => HackShadowGrid.HeightRequest = 0);
        }

        var moveControlAnimation = new Animation(
                                                v => HeightRequest = v,
                                                HeightRequest,
                                                controlMoveDistance,
                                                Easing.CubicOut);

        var moveHeaderAnimation = new Animation(
                                                v => firstRow.Height = v,
                                                firstRow.Height.Value,
                                                navigationHeaderHeight,
                                                Easing.CubicOut);

        // This animates firstColumn's width, which ends at the searchBarHeight value: 40 in the
        // search state and 0 otherwise.
        var moveSearchAnimation = new Animation(
                                                v => firstColumn.Width = v,
                                                firstColumn.Width.Value,
                                                searchBarHeight,
                                                Easing.CubicOut);

        var moveBackButtonAnimation = new Animation(
                                                    v => lastColumn.Width = v,
                                                    lastColumn.Width.Value,
                                                    backbuttonWidth,
                                                    Easing.CubicOut);

        // All four child animations span 0 to 1, so they run in parallel over the same time.
        var animation = new Animation
        {
            {0, 1, moveControlAnimation},
            {0, 1, moveHeaderAnimation},
            {0, 1, moveSearchAnimation},
            {0, 1, moveBackButtonAnimation},
        };

        // A 250 ms length with a 16 ms rate gives about 16 update ticks.
        animation.Commit(this,
                         ANIMATION_KEY,
                         length: 250u,
                         rate: 16u);

        // Sorting visibility changes at once and is not animated.
        sorting.IsVisible = arrowSortingIsVisible;
    }
    
    protected override void OnBindingContextChanged()
    {
        // When this override runs, BindingContext already holds the new value. Removing the
        // handler before adding it keeps it attached at most once to that view model.
        if (ViewModel != null)
        {
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        base.OnBindingContextChanged();

        if (ViewModel != null)
        {
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }
    }

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DocumentsListViewModel.IsSortingButtonHighlighted))
        {
            // For example, when highlighted, the binding path becomes
            // "ThemeViewModel.HighlightedSortButtonIcon", resolved against this control's binding
            // context. Because it is a binding rather than a one-time value, the icon follows
            // later changes of that property.
            var iconName = ViewModel.IsSortingButtonHighlighted ? nameof( ThemeViewModel.HighlightedSortButtonIcon) : nameof(ThemeViewModel.SortButtonIcon);
            sorting.SetBinding(
                               ImageButton.SourceProperty,
                               $"{nameof(DocumentsListViewModel.ThemeViewModel)}.{iconName}");
        }
    }
}
