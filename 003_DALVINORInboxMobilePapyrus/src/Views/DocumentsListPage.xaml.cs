#if ANDROID
using Android.Graphics;
#endif
using DALVINOR.Inbox.Mobile.Papyrus.Controls;
using DALVINOR.Inbox.Mobile.Papyrus.DataTemplates;
using DALVINOR.Inbox.Mobile.Papyrus.Selectors;
using DALVINOR.Inbox.Mobile.Papyrus.Triggers;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Shapes;
using System.Timers;

namespace DALVINOR.Inbox.Mobile.Papyrus.Views;

public partial class DocumentsListPage : ContentPage
{
    private const int LIST_VERTICAL_PADDING = 8;

    private RowDefinition TopRow;
    private RowDefinition firstRow;
    private CollectionView DocumentsCollectionView;
    private Rectangle ListFooterRectangle;
    private Grid grNavbar;
    private NavigationCluster NavigationCluster;
    private TranslationTriggerAction SelectionGridShowTriggerAction;
    private TranslationTriggerAction SelectionGridHideTriggerAction;
    private Grid InnerSelectionGrid;
    private ActivityIndicator aiLoader;

    public DocumentsListPage()
    {
        InitializeComponent();
    }

    public DocumentsListPage(DocumentsListViewModel viewModel) : this()
    {
        // Bindings built in InitializeComponent resolve against this injected view model.
        BindingContext = viewModel;
    }

    private object LoadFolderViewTemplate() => new FolderView();

    private object LoadDocumentViewTemplate() => new DocumentView();

    private object LoadDocumentResultViewTemplate() => new DocumentResultView();

    private object LoadRecentlyViewedDocumentViewTemplate() => new RecentlyViewedDocumentView();

    private void OnSelectionGridLoaded(object sender, EventArgs e)
    {
        // The selection bar slides up into view while anything is selected and back below the
        // list when nothing is; it starts out of sight unless a selection already exists.
        var hiddenOffset = InnerSelectionGrid.HeightRequest;
        SelectionGridShowTriggerAction.TranslationY = 0;
        SelectionGridHideTriggerAction.TranslationY = hiddenOffset;
        if (BindingContext is not DocumentsListViewModel { IsAnySelected: true })
        {
            ((VisualElement)sender).TranslationY = hiddenOffset;
        }
    }

    private void InitializeComponent()
    {
        var papyrusStyles = new ResourceDictionary();
        ResourceDictionaryHelpers.LoadFromSource(papyrusStyles,
            new Uri("/Resources/Styles/PapyrusStyles.xaml;assembly=DALVINOR.Inbox.Mobile.Papyrus", UriKind.RelativeOrAbsolute),
            "Resources/Styles/PapyrusStyles.xaml",
            typeof(DocumentsListPage).Assembly,
            null);

        SetValue(Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
        Title = "Documents";
        IconImageSource = ImageSource.FromFile("apps");
        NavigationPage.SetHasNavigationBar(this, false);
        this.SetBinding(BackgroundColorProperty, "ThemeViewModel.NavigationBarBackgroundColor");
        Resources.Add(papyrusStyles);

        var folderViewTemplate = new DataTemplate(LoadFolderViewTemplate);
        Resources.Add("FolderViewTemplate", folderViewTemplate);
        var documentViewTemplate = new DataTemplate(LoadDocumentViewTemplate);
        Resources.Add("DocumentViewTemplate", documentViewTemplate);
        var documentResultViewTemplate = new DataTemplate(LoadDocumentResultViewTemplate);
        Resources.Add("DocumentResultViewTemplate", documentResultViewTemplate);
        var recentlyViewedDocumentViewTemplate = new DataTemplate(LoadRecentlyViewedDocumentViewTemplate);
        Resources.Add("RecentlyViewedDocumentViewTemplate", recentlyViewedDocumentViewTemplate);

        var itemTemplateSelector = new DocumentsListItemTemplateSelector
        {
            FolderView = folderViewTemplate,
            DocumentView = documentViewTemplate,
            ResultView = documentResultViewTemplate,
            RecentlyViewedDocumentView = recentlyViewedDocumentViewTemplate
        };
        Resources.Add("DocumentsListItemTemplateSelector", itemTemplateSelector);

        var rootGrid = new Grid { IgnoreSafeArea = true };
        rootGrid.SetBinding(BackgroundColorProperty, "ThemeViewModel.PrimaryBackgroundColor");

        TopRow = new RowDefinition(new GridLength(0));
        firstRow = new RowDefinition(GridLength.Auto);
        rootGrid.RowDefinitions.Add(TopRow);
        rootGrid.RowDefinitions.Add(firstRow);
        rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));

        // Document list
        var refreshView = new RefreshView { IsEnabled = true };
        Grid.SetRow(refreshView, 2);
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
        refreshView.SetBinding(RefreshView.CommandProperty, "RefreshDataCommand");

        var listGrid = new Grid { IgnoreSafeArea = true };

        ListFooterRectangle = new Rectangle();
        DocumentsCollectionView = new CollectionView
        {
            AutomationId = "DocumentList",
            ItemTemplate = itemTemplateSelector,
            Header = new SearchHeaderTemplate(),
            Footer = ListFooterRectangle
        };
        DocumentsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "DocumentListItems");

        listGrid.Children.Add(DocumentsCollectionView);
        refreshView.Content = listGrid;
        rootGrid.Children.Add(refreshView);

        // Navigation bar
        var navigationGrid = new Grid
        {
            IgnoreSafeArea = true,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(navigationGrid, 1);

        grNavbar = new Grid { IgnoreSafeArea = true };
        navigationGrid.Children.Add(grNavbar);

        NavigationCluster = new NavigationCluster();
        Grid.SetRow(NavigationCluster, 1);
        NavigationCluster.SetBinding(NavigationCluster.PresentationStateProperty, "DocumentListPageState");
        navigationGrid.Children.Add(NavigationCluster);

        rootGrid.Children.Add(navigationGrid);

        // No search results
        var noSearchResultsView = new VerticalStackLayout
        {
            AutomationId = "NoSearchResultsView",
            VerticalOptions = LayoutOptions.Center,
            Spacing = LIST_VERTICAL_PADDING,
            Margin = new Thickness(16, 0)
        };
        Grid.SetRow(noSearchResultsView, 2);
        noSearchResultsView.SetBinding(IsVisibleProperty, "IsNoSearchResultsLabelDisplayed");

        var searchImage = new Image
        {
            HorizontalOptions = LayoutOptions.Center,
            WidthRequest = 15,
            HeightRequest = 15,
            Margin = new Thickness(5)
        };
        searchImage.SetBinding(Image.SourceProperty, "ThemeViewModel.SearchIcon");
        noSearchResultsView.Children.Add(searchImage);

        var noResultsLabel = new Label
        {
            Text = "There are no results",
            FontFamily = "PoppinsSemiBold",
            HorizontalOptions = LayoutOptions.Center,
            FontAutoScalingEnabled = false
        };
        noResultsLabel.SetBinding(Label.FontSizeProperty, "ThemeViewModel.MediumFontSize");
        noResultsLabel.SetBinding(Label.TextColorProperty, "ThemeViewModel.NoResultsTextColor");
        noSearchResultsView.Children.Add(noResultsLabel);

        var noResultsHintLabel = new Label
        {
            Text = "Please start typing something or change your search criteria",
            LineHeight = 1.2,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        noResultsHintLabel.SetBinding(Label.FontSizeProperty, "ThemeViewModel.SmallFontSize");
        noResultsHintLabel.SetBinding(Label.TextColorProperty, "ThemeViewModel.NoResultsTextColor");
        noSearchResultsView.Children.Add(noResultsHintLabel);

        rootGrid.Children.Add(noSearchResultsView);

        // Selection bar
        var selectionGrid = new Grid { VerticalOptions = LayoutOptions.End };
        Grid.SetRow(selectionGrid, 2);
        selectionGrid.Loaded += OnSelectionGridLoaded;
        selectionGrid.SetBinding(BackgroundColorProperty, "ThemeViewModel.TertiaryBackgroundColor");

        SelectionGridShowTriggerAction = new TranslationTriggerAction { Easing = Easing.CubicOut };
        SelectionGridHideTriggerAction = new TranslationTriggerAction { Easing = Easing.CubicIn };
        var selectionTrigger = new DataTrigger(typeof(Grid))
        {
            Binding = new Binding("IsAnySelected"),
            Value = "True"
        };
        selectionTrigger.EnterActions.Add(SelectionGridShowTriggerAction);
        selectionTrigger.ExitActions.Add(SelectionGridHideTriggerAction);
        selectionGrid.Triggers.Add(selectionTrigger);

        selectionGrid.Shadow = new Shadow
        {
            Brush = Brush.Black,
            Opacity = 0.1f,
            Radius = 6f,
            Offset = new Microsoft.Maui.Graphics.Point(0, 2)
        };

        InnerSelectionGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(54))
            },
            Padding = new Thickness(LIST_VERTICAL_PADDING, 0),
            VerticalOptions = LayoutOptions.Start
        };
        InnerSelectionGrid.SetBinding(HeightRequestProperty, "ThemeViewModel.SelectionBarHeight");

        var selectedLabel = new Label
        {
            AutomationId = "SelectedLabel",
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(8, 0),
            FontAutoScalingEnabled = false
        };
        selectedLabel.SetBinding(Label.TextProperty, "SelectedListItemsCount", stringFormat: "{0} selected");
        selectedLabel.SetBinding(Label.FontSizeProperty, "ThemeViewModel.MediumFontSize");
        selectedLabel.SetBinding(Label.TextColorProperty, "ThemeViewModel.MainInteractionColor");
        InnerSelectionGrid.Children.Add(selectedLabel);

        var unselectButton = new ImageButton
        {
            AutomationId = "UnselectDocumentsButton",
            WidthRequest = 24,
            HeightRequest = 24,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 0, 0, 3)
        };
        Grid.SetColumn(unselectButton, 1);
        unselectButton.SetBinding(ImageButton.SourceProperty, "ThemeViewModel.UnselectButtonIcon");
        unselectButton.SetBinding(ImageButton.CommandProperty, "UnselectAllCommand");
        InnerSelectionGrid.Children.Add(unselectButton);

        var selectAllCheckBox = new DALVINORCheckBox
        {
            AutomationId = "SelectAllCheckBox",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40,
            HeightRequest = 40,
            Margin = new Thickness(4, 5, 0, 5)
        };
        Grid.SetColumn(selectAllCheckBox, 2);
        selectAllCheckBox.SetBinding(DALVINORCheckBox.IsCheckedProperty, "IsAllSelected");
        if (Resources.TryGetValue("Primary", out var primaryColor)
            || Application.Current?.Resources.TryGetValue("Primary", out primaryColor) == true)
        {
            selectAllCheckBox.CheckColor = (Microsoft.Maui.Graphics.Color)primaryColor;
        }
        selectAllCheckBox.SetBinding(DALVINORCheckBox.FillColorProperty, "ThemeViewModel.CheckboxFillColor");
        selectAllCheckBox.SetBinding(DALVINORCheckBox.OutlineColorProperty, "ThemeViewModel.CheckboxOutlineColor");
        selectAllCheckBox.SetBinding(DALVINORCheckBox.TappedCommandProperty, "SelectOrUnselectAllCommand");
        InnerSelectionGrid.Children.Add(selectAllCheckBox);

        var selectAllLabel = new Label
        {
            Text = "Select all",
            HeightRequest = 40,
            Padding = new Thickness(0, 2, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            FontAutoScalingEnabled = false
        };
        Grid.SetColumn(selectAllLabel, 3);
        selectAllLabel.SetBinding(Label.FontSizeProperty, "ThemeViewModel.MediumFontSize");
        selectAllLabel.SetBinding(Label.TextColorProperty, "ThemeViewModel.MainInteractionColor");
        var selectAllTap = new TapGestureRecognizer();
        selectAllTap.SetBinding(TapGestureRecognizer.CommandProperty, "SelectOrUnselectAllCommand");
        selectAllLabel.GestureRecognizers.Add(selectAllTap);
        InnerSelectionGrid.Children.Add(selectAllLabel);

        var moreButton = new ImageButton
        {
            AutomationId = "MoreButton",
            WidthRequest = 40,
            HeightRequest = 40,
            Margin = new Thickness(0, 0, 0, 2),
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(moreButton, 4);
        moreButton.SetBinding(ImageButton.SourceProperty, "ThemeViewModel.MoreButtonIcon");
        moreButton.SetBinding(ImageButton.CommandProperty, "ShowSelectionOptionsCommand");
        InnerSelectionGrid.Children.Add(moreButton);

        selectionGrid.Children.Add(InnerSelectionGrid);
        rootGrid.Children.Add(selectionGrid);

        // Dialog overlay
        var dialogOverlay = new BoxView
        {
            Color = Colors.Transparent,
            IsVisible = false
        };
        Grid.SetRowSpan(dialogOverlay, 3);
        var overlayTap = new TapGestureRecognizer();
        overlayTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseDialogOverlayCommand");
        dialogOverlay.GestureRecognizers.Add(overlayTap);
        rootGrid.Children.Add(dialogOverlay);

        // Context menus
        var sortingMenu = new ContextMenu
        {
            AutomationId = "SortingMenuView",
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(16, 0),
            AnchorX = 1,
            AnchorY = 0
        };
        Grid.SetRow(sortingMenu, 3);
        sortingMenu.SetBinding(BindingContextProperty, "SortingContextMenuViewModel");
        rootGrid.Children.Add(sortingMenu);

        var selectionMenu = new ContextMenu
        {
            AutomationId = "SelectionMenuView",
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.End,
            Margin = new Thickness(8, 52),
            AnchorX = 1,
            AnchorY = 1
        };
        Grid.SetRowSpan(selectionMenu, 3);
        selectionMenu.SetBinding(BindingContextProperty, "SelectionContextMenuViewModel");
        rootGrid.Children.Add(selectionMenu);

        // Snackbar
        var snackbar = new Snackbar { BindingContext = SnackbarViewModel.Current };
        Grid.SetRow(snackbar, 2);
        rootGrid.Children.Add(snackbar);

        // Loader
        aiLoader = new ActivityIndicator
        {
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetRow(aiLoader, 2);
        aiLoader.SetBinding(ActivityIndicator.ColorProperty, "ThemeViewModel.MainInteractionColor");
        aiLoader.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
        rootGrid.Children.Add(aiLoader);

        Content = rootGrid;
    }
}
