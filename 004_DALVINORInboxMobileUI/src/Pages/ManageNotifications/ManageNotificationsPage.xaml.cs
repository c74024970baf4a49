/*
 * Shows notification categories, each with a collapsible group of subcategory rows, and sends
 * their taps to view-model commands. Each time the page appears, it builds the rows on a
 * background task if they are missing, then subscribes to messenger messages for back navigation,
 * status bar refresh, the setup popup and save-before-leaving. When the page disappears, those
 * subscriptions and the saved-categories handler are removed. A version counter shared by
 * OnAppearing and OnDisappearing stops a slow build from registering handlers after the page has
 * been left. Back navigation is blocked while settings have unsaved changes.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.Shared;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using Mopups.Services;

namespace DALVINOR.Inbox.Mobile.UI.Pages.ManageNotifications;

public partial class ManageNotificationsPage : ContentPage
{
    private readonly ManageNotificationsViewModel _viewModel;
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly IPopupWrapper _popupWrapper;
    private readonly IStatusBarService _statusBarService;
    private const int SIDE_MARGIN = 16;

    /// <summary>
    /// Starts as an empty layout and is replaced once rows are built; BuildViewAsync uses its child
    /// count to tell whether the view already exists.
    /// </summary>
    private StackLayout _categoriesFrame = new();
    /// <summary>
    /// Incremented on every disappearance; OnAppearing compares its value before and after the
    /// awaited build to detect that the page was left during the build.
    /// </summary>
    private int _appearanceVersion;
       
    public ManageNotificationsPage(
        ManageNotificationsViewModel viewModel,
        MainLayoutViewModel mainLayoutViewModel,
        IMainPageNavigationWrapper mainPageNavigation,
        IPopupWrapper popupWrapper,
        IStatusBarService statusBarService)
    {
        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = viewModel;
        _mainLayoutViewModel = mainLayoutViewModel;
        _mainPageNavigation = mainPageNavigation;
        _popupWrapper = popupWrapper;
        _statusBarService = statusBarService;

        // The explicit Source binds this grid to the shared layout view model rather than to the
        // page's BindingContext.
        grIncidents.SetBinding(IsVisibleProperty, new Binding(nameof(MainLayoutViewModel.IsCommonIncidentVisible)) { Source = _mainLayoutViewModel });
    }

    private async Task BuildViewAsync()
    {
        // When categories and built rows both exist, the page is not rebuilt; only the
        // unsaved-changes flags are refreshed, with SettingsNotChanged set to the negation of
        // IsAnyUnsavedChanges.
        if (_viewModel.Categories.Any() && _categoriesFrame.Children.Any())
        {
            _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = !_viewModel.IsAnyUnsavedChanges();
            _mainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = false;
            return;
        }   

        _viewModel.IsLoading = true;

        // Loading and row construction run on a thread-pool task; the finished layout is attached
        // to slCategories only after the await.
        await Task.Run(async () =>
        {
            await _viewModel.InitializePage();
            HandleCategoriesLoaded();
        });

        slCategories.Add(_categoriesFrame);

        _viewModel.IsLoading = false;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Captured before the await so that a disappearance during the build can be detected
        // afterwards.
        var appearanceVersion = _appearanceVersion;
        await BuildViewAsync();

        // The page was left while the build was running; OnDisappearing has already unregistered.
        if (appearanceVersion != _appearanceVersion)
            return;

        // Handlers are registered only after the build finishes, so these messages are not handled
        // while the page is loading.
        WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, async (_, m) =>
        {
            await HandleBackButtonPressedAsync();
        });

        WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (r, m) =>
        {
            UpdatePageTopMargin();
        });

        WeakReferenceMessenger.Default.Register<OpenNotificationsSetupPopupMessage>(this, async (_, m) =>
        {
            await _popupWrapper.OpenPopupAsync(new SetupCategoryPopupPage(_popupWrapper, _mainLayoutViewModel));
        });

        // Runs the save command with a null parameter.
        WeakReferenceMessenger.Default.Register<SaveChangesBeforeLeavingMessage>(this, (r, m) =>
        {
            _viewModel.SaveSelectedCategories.Execute(null);
        });

        // Paired with the removal in OnDisappearing, so each appearance has exactly one
        // subscription.
        _viewModel.OnCategoriesSaved += HandleCategoriesSaved;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Makes any OnAppearing that is still awaiting its build skip registration.
        _appearanceVersion++;

        WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
        WeakReferenceMessenger.Default.Unregister<OpenNotificationsSetupPopupMessage>(this);
        WeakReferenceMessenger.Default.Unregister<SaveChangesBeforeLeavingMessage>(this);

        _viewModel.OnCategoriesSaved -= HandleCategoriesSaved;

        // Leaving with unsaved changes broadcasts an interrupt message.
        if (!_mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged)
        {
            WeakReferenceMessenger.Default.Send(new InterruptSettingsSavingChangesMessage());
            WeakReferenceMessenger.Default.Unregister<InterruptSettingsSavingChangesMessage>(this);
        }
    }

    private void HandleCategoriesLoaded()
    {
        var stackLayout = new StackLayout();

        foreach (var category in _viewModel.Categories)
        {
            // Holds one category's subcategory cells; its visibility is bound to the category's
            // IsSubCategoriesVisible, so expanding and collapsing need no rebuild.
            var StackLayout = new StackLayout
            {
                IgnoreSafeArea = true,
                Spacing = 5
            };

            foreach (var subCategory in category.NotificationSubCategories)
            {
                //Subcategory
                var subCategoryTapGesture = new TapGestureRecognizer
                {
                    Command = _viewModel.SubCategory_CheckedChanged,
                    CommandParameter = subCategory.Id
                };
                var subCategoryView = new SubCategoryCellView
                {
                    SubCategory = subCategory
                };
                // Tapping a cell passes subCategory.Id to SubCategory_CheckedChanged; the same
                // command is also given to the cell as its setup command.
                subCategoryView.GestureRecognizers.Add(subCategoryTapGesture);
                subCategoryView.ApplySoundTapCommand = _viewModel.SubCategoryApplySoundTapped;
                subCategoryView.SetupSubcategoryCommand = _viewModel.SubCategory_CheckedChanged;

                StackLayout.Add(subCategoryView);
            } 

            var subCategorySLBinding = new Binding(nameof(NotificationCategory.IsSubCategoriesVisible));
            subCategorySLBinding.Source = category;
            StackLayout.SetBinding(IsVisibleProperty, subCategorySLBinding);

            //Category
            var categoryTapGesture = new TapGestureRecognizer
            {
                Command = _viewModel.Category_Tapped,
                CommandParameter = category.Name
            };
            var categoryView = new CategoryItemView
            {
                Category = category
            };
            // A tap on the category row passes category.Name to Category_Tapped, which is also the
            // command the row uses to toggle its subcategories.
            categoryView.GestureRecognizers.Add(categoryTapGesture);
            categoryView.CheckboxTapCommand = _viewModel.Category_CheckedChanged;
            categoryView.ApplySoundTapCommand = _viewModel.CategoryApplySoundTapped;
            categoryView.ToggleSubCategoriesCommand = _viewModel.Category_Tapped;

            // Each category row is followed directly by its subcategory group, which keeps the two
            // adjacent in the list.
            stackLayout.Add(categoryView);
            stackLayout.Add(StackLayout);
        }

        // Assigned only after every row is built, so BuildViewAsync never sees a partly built
        // frame.
        _categoriesFrame = stackLayout;
    }

    private void HandleCategoriesSaved()
    {
        // The status bar flag is the inverse of IsNavigatedFromWizard; the flag is then cleared,
        // so the wizard case applies to a single save or close.
        WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(!_mainLayoutViewModel.IsNavigatedFromWizard));
        _mainLayoutViewModel.IsNavigatedFromWizard = false;
    }

    private async void GoBackClicked(object sender, EventArgs e)
    {
        await HandleBackButtonPressedAsync();
    }

    private async Task HandleBackButtonPressedAsync()
    {
        // With unsaved changes, the page only announces them and stays open.
        if (!_mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged)
        {
            WeakReferenceMessenger.Default.Send(new SettingsUnsavedChangesMessage());
            return;
        }

        // The page closes only when modal pages exist; otherwise the back action does nothing. The
        // status bar is updated before closing.
        if (_mainPageNavigation.NavigationStackHasModalPages())
        {
            HandleCategoriesSaved();
            await _mainPageNavigation.ClosePageAsync(animated: true);
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        UpdatePageTopMargin();
        // Leaves SIDE_MARGIN on both sides; for example, a width of 390 gives a maximum label
        // width of 390 - 32 = 358.
        lblInfo.MaximumWidthRequest = width - SIDE_MARGIN * 2;
    }

    private void UpdatePageTopMargin()
    {
        // Runs on every size allocation and on every StateHasChangedMessage, so the status bar
        // follows the current ExternalLinksNavBarBackground.
        _statusBarService.SetStatusBarStyle(this, _mainLayoutViewModel.ExternalLinksNavBarBackground);
    }

    private async void BtnInfoClicked(object sender, EventArgs e)
    {
        // The info popup is pushed through MopupService directly, and the popup wrapper is handed
        // to the popup.
        await MopupService.Instance.PushAsync(new WorkflowInfoPopupPage(_popupWrapper));
    }
}
