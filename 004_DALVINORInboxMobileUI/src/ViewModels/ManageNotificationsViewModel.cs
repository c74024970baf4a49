/*
 * Backs the page where the user switches notification categories and subcategories on or off,
 * marks them high priority, picks sounds and saves the result to the local sync store.
 * InitializePage registers message handlers, loads subscriptions and categories concurrently,
 * builds category models with their visible subcategories, derives category-level state and takes
 * a snapshot. The checked-changed and apply-sound commands store the entity being edited in shared
 * fields, then open the setup popup or the sound page. Popup replies arrive as messages that
 * update that entity and recompute unsaved changes against the snapshot, which in turn drives
 * IsSaveButtonDisabled.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Extensions;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.WeakReferenceMessengerWrapper;
using DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Input;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class ManageNotificationsViewModel : ViewModelBase, IDisposable
{
    #region Private Properties
    /// <summary>
    /// Backing field for IsLoading, written by hand so the setter can also announce
    /// IsSaveButtonDisabled.
    /// </summary>
    bool _isLoading;
    /// <summary>
    /// While this is true, replies from the setup popup (the allowed and important messages) are
    /// ignored. It starts true and is set true again whenever the popup disappears or the sound
    /// page opens. The checked-changed commands clear it only after the open-popup message has been
    /// sent.
    /// </summary>
    private bool _isFistTimePopupAppears = true;
    private readonly MainLayoutViewModel _mainLayoutViewModel;
    private readonly IMainPageNavigationWrapper _mainPageNavigation;
    private readonly IWeakReferenceMessengerWrapper _weakReferenceMessengerWrapper;
    private readonly NotificationsSoundManagingViewModel _notificationsSoundManagingViewModel;
    private readonly IStatusBarService _statusBarService;
    /// <summary>
    /// Target of the popup and sound page. The commands set this field, _subCategoryToChange and
    /// _notificationEntityType together, and the message handlers read them to know which entity to
    /// update. The category commands set _subCategoryToChange to null.
    /// </summary>
    private NotificationCategory _categoryToChange;
    private NotificationSubCategory _subCategoryToChange;
    [ObservableProperty]
    string _appBarText;
    [ObservableProperty]
    string _popupBtnSoundSource = "sound_button_off_light";
    [ObservableProperty]
    string _selectNotificationText;
    private readonly IDataSyncClient _dataSyncClient;
    [ObservableProperty]
    string _allCheckboxText = "All";
    [ObservableProperty]
    string _saveButtonText = "Save";
    [ObservableProperty]
    string _priorityNotificationsText = "High priority notification of non-selected categories will still be displayed as high.";
    /// <summary>
    /// Items bound by the page. InitializePage replaces the whole collection, while the message
    /// handlers edit the same instances in place and PersistSubCategoriesSelection reads them.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<NotificationCategory> _categories = new();
    private bool _disposed;
    [ObservableProperty]
    string _allCbImageSource;
    /// <summary>
    /// Snapshot of Id, IsChecked, IsImportant and SoundName for each category and subcategory,
    /// taken after loading. IsAnyUnsavedChanges compares Categories against it.
    /// </summary>
    private List<NotificationCategory> _intialCategories = new();
    /// <summary>
    /// Says which of the two target fields the popup replies apply to: the category or the
    /// subcategory.
    /// </summary>
    private NotificationEntityType _notificationEntityType;
    #endregion

    public ManageNotificationsViewModel(IPreferencesService preferencesService,
        IDataSyncClient dataSyncClient,
        IApplicationLifeCycleState applicationLifeCycleState,
        MainLayoutViewModel mainLayoutViewModel,
        NotificationsSoundManagingViewModel notificationsSoundManagingViewModel,
        ILogger logger,
        IMainPageNavigationWrapper mainPageNavigation,
        IWeakReferenceMessengerWrapper weakReferenceMessengerWrapper,
        IStatusBarService statusBarService,
        IUserConfigurationService userConfigurationService) : base(mainPageNavigation,
        dataSyncClient,
        preferencesService,
        applicationLifeCycleState,
        logger,
        userConfigurationService)
    {
        // The constructor only stores dependencies. No data is loaded and no messages are received
        // until InitializePage is called.
        _dataSyncClient = dataSyncClient;
        _mainLayoutViewModel = mainLayoutViewModel;
        _mainPageNavigation = mainPageNavigation;
        _notificationsSoundManagingViewModel = notificationsSoundManagingViewModel;
        _weakReferenceMessengerWrapper = weakReferenceMessengerWrapper;
        _statusBarService = statusBarService;
        
    }

    /// <summary>
    /// Raised by SaveSelectedCategories after persisting has finished or failed, before the page is
    /// closed.
    /// </summary>
    public event Action OnCategoriesSaved;

    public bool IsLoading { get => _isLoading;
        set
        {
            // IsSaveButtonDisabled is computed from this value, so its change is raised alongside.
            SetProperty(ref _isLoading, value);
            OnPropertyChanged(nameof(IsSaveButtonDisabled));
        }
    }

    public bool IsSaveButtonDisabled
    {
        // True when the shared layout state says nothing differs from the snapshot, or while a
        // load or save runs. This property has no change notification of its own, so every writer
        // of either input raises it explicitly.
        get => _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged || IsLoading;
    }

    public ManageNotificationPageType ManageNotificationPageType { get; set; }

    public double NavBarHeight
    {
        // A Large font gives 68, Small gives 60 and any other size gives 64. The size getters
        // below use the same three-way choice with their own numbers.
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 68 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 60 : 64;
    }

    public double IconSize
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 26 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 22 : 24;
    }

    public double CheckboxIconSize
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 42 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 38 : 40;
    }

    public double ItemFontSize
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 18 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 14 : 16;
    }

    public double SecondaryItemFontSize
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 16 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 12 : 14;
    }

    public double InfoIconSize
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large
            ? 18 : UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 14 : 16;
    }

    public Color NavBarBackground
    {
        // Colors come from application resource keys chosen by the dark-theme flag. The as cast
        // yields null when a key holds something other than a Color.
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["BoldDark"] as Color :
                Application.Current.Resources["Primary"] as Color;
    }

    public Color TitleColor
    {
        // Uses null-conditional access, so it yields null when no current Application exists.
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current?.Resources["Primary"] as Color :
                Application.Current?.Resources["TextPrimary"] as Color;
    }

    public Color InformationTextColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["TextMenuTitleDark"] as Color :
                Application.Current.Resources["TextTertiary"] as Color;
    }

    public Color ButtonSaveTextColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["PrimaryDark"] as Color :
                Application.Current.Resources["Primary"] as Color;
    }

    public Color MainBackground
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["PrimaryDark"] as Color :
                Application.Current.Resources["Primary"] as Color;
    }

    public Color SectionBorderColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["BorderStrokeOutlineDark"] as Color :
                Application.Current.Resources["BorderStrokeOutline"] as Color;
    }

    public Color PageDescriptionColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["TextMenuItemDark"] as Color :
                Application.Current.Resources["TextSecondary"] as Color;
    }

    public Color BtnSaveEnabledBackgroundColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["MainInteractionDark"] as Color :
                Application.Current.Resources["MainInteraction"] as Color;
    }

    public Color BtnSaveDisabledBackgroundColor
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["BorderStrokeOutlineDark"] as Color :
                Application.Current.Resources["BorderStrokeOutline"] as Color;
    }

    public string ChevronLeftIconSource
    {
        // Image names are plain strings chosen by theme, with the dark variant used when IsDark is
        // true.
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "shevron_left_dark" :
                "shevron_left";
    }

    public string InfoIconSource
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "info_dark" :
                "info";
    }

    public string SettingIconSource
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "settings_category_dark" :
                "settings_category_light";
    }

    public string InfoCategoriesIconSource
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "info_categories_dark" :
                "info_categories_light";
    }

    public string ErrorIconSource
    {
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "error_dark" :
                "error_light";
    }

    public string CloseIconSource
    {
        // Here the dark theme picks "close_light" and the light theme picks "close_dark".
        get => _mainLayoutViewModel.UserApplicationConfiguration.IsDark ?
                "close_light" :
                "close_dark";
    }

    public Color PopupSwitchOnColor
    {
        // These popup and loader colors read UserApplicationConfiguration from the base class
        // rather than from the layout view model.
        get => UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["SwitchOnDark"] as Color :
                Application.Current.Resources["SwitchOnLight"] as Color;
    }

    public Color PopupSwitchOnThumbColor
    {
        get => UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["MainInteractionDark"] as Color :
                Application.Current.Resources["MainInteraction"] as Color;
    }

    public Color PopupSwitchOffThumbColor
    {
        // The same resource is used in both themes.
        get => Application.Current.Resources["Primary"] as Color;
    }

    public Color PopupSwitchOffColor
    {
        get => UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["TextMaskDark"] as Color :
                Application.Current.Resources["TextMask"] as Color;
    }

    public Color LoaderColor
    {
        get => UserApplicationConfiguration.IsDark ?
                Application.Current.Resources["MainInteractionDark"] as Color :
                Application.Current.Resources["MainInteraction"] as Color;
    }

    public async Task InitializePage()
    {
        // Register for the StateHasChangedMessage
        if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, HandleStateHasChangedMessage);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<IsNotificationsAllowedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<IsNotificationsAllowedMessage>(this, HandleIsNotificationsAllowedChanded);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<SetAsImportantNotificationsMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<SetAsImportantNotificationsMessage>(this, HandleSetAsImportantNotificationsChanded);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<SetupNotificationsPopupDisappearingMessage>(this))
        {
            // Once the popup closes, further allowed or important messages are ignored until a
            // command opens the popup again.
            WeakReferenceMessenger.Default.Register<SetupNotificationsPopupDisappearingMessage>(this, (r, m) => { _isFistTimePopupAppears = true; });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ApplyNotificationSoundMessage>(this))
        {
            // Opens the sound page for whichever entity the last command selected. The work is
            // posted to the main thread because it navigates and changes bound properties.
            WeakReferenceMessenger.Default.Register<ApplyNotificationSoundMessage>(this, async (r, m) =>
            {
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    IsLoading = true;
                    // From here, popup replies are ignored until a checked-changed command reopens
                    // the popup.
                    _isFistTimePopupAppears = true;
                    await _mainPageNavigation.OpenPageAsync(new SelectNotificationSoundPage(_notificationsSoundManagingViewModel,
                        _mainLayoutViewModel,
                        _mainPageNavigation,
                        _categoryToChange,
                        _subCategoryToChange,
                        _notificationEntityType,
                        _statusBarService));
                    // IsLoading is held true for the whole navigation, which keeps the save button
                    // disabled.
                    IsLoading = false;
                });
            });
        }

        try
        {
            // The list is cleared first so no stale items show during loading. If loading throws,
            // the list stays empty and the error is only logged.
            Categories.Clear();

            // Both reads start before either is awaited, so they run concurrently. After WhenAll,
            // Result returns without blocking, and a failure in either read surfaces as an
            // exception caught below.
            Task<List<DataSyncUserSubscriptionDto>> getAllSubscriptionsTask = GetAllSubscriptionsAsync();
            Task<List<DataSyncNotificationCategoryDto>> getAllCategoriesTask = GetAllCategoriesAsync();
            await Task.WhenAll(getAllSubscriptionsTask, getAllCategoriesTask);

            Categories = await InitializeManageCategoriesList(getAllCategoriesTask.Result, getAllSubscriptionsTask.Result);

            // Order matters here. Category-level fields must be derived from their subcategories
            // before the snapshot is taken, otherwise the first comparison would report
            // differences.
            UpdateCategoriesState();
            SetInitialCategoriesList();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Manage categories page initialization failed", nameof(InitializePage));
        }
    }

    /// <summary>
    /// Set initial categories list for comparison during app exit
    /// </summary>
    private void SetInitialCategoriesList()
    {
        // Builds each copy field by field so later edits to the live items do not reach the
        // snapshot. Only the four fields that IsAnyUnsavedChanges compares are copied.
        _intialCategories?.Clear();

        foreach (var item in Categories)
        {
            var secondCategory = new NotificationCategory
            {
                Id = item.Id,
                IsChecked = item.IsChecked,
                IsImportant = item.IsImportant,
                SoundName = item.SoundName,
                NotificationSubCategories = new(item.NotificationSubCategories.Select(s => new NotificationSubCategory
                {
                    Id = s.Id,
                    IsChecked = s.IsChecked,
                    IsImportant = s.IsImportant,
                    SoundName = s.SoundName,
                }))
            };
            _intialCategories.Add(secondCategory);
        }
        // Right after loading nothing differs, so the shared flag is reset and the save button is
        // told to re-read.
        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        OnPropertyChanged(nameof(IsSaveButtonDisabled));
    }

    /// <summary>
    /// Gets all subscriptions from local database using data sync client
    /// </summary>
    /// <returns>Task that when completed contains list of DataSyncUserSubscriptionDto objects</returns>
    private async Task<List<DataSyncUserSubscriptionDto>> GetAllSubscriptionsAsync()
    {
        return await _dataSyncClient .GetUserSubscriptionsAsync();
    }

    /// <summary>
    /// Gets all notification categories from local database using data sync client
    /// </summary>
    /// <returns>Task that when completed contains list of DataSyncNotificationCategoryDto objects</returns>
    private async Task<List<DataSyncNotificationCategoryDto>> GetAllCategoriesAsync()
    {
        return await _dataSyncClient.GetAllNotificationCategoriesAsync();
    }
    
    /// <summary>
    /// This function updates the state of the categories by iterating through each category and its notification
    /// subcategories and setting the relevant properties. If a category does not have any subcategories, it is
    /// simply reset to unchecked, not important and with sound off.
    /// </summary>
    private void UpdateCategoriesState()
    {
        foreach (var item in Categories)
        {
            if (!item.NotificationSubCategories.Any())
            {
                // A category with no subcategories is set to unchecked, not important and sound
                // off.
                item.IsChecked = false;
                item.SoundIcon = "sound_off";
                item.SoundName = "Off";
                item.IsImportant = false;
                continue;
            }

            // Each category value is an OR over its subcategories. With subcategories checked
            // false and true, the category becomes checked, with opacity 0.9, bold text and the
            // primary title color. With both unchecked it gets 0.5, regular weight and the
            // information color.
            item.IsChecked = item.NotificationSubCategories.Any(x => x.IsChecked);
            // Sound shows as on if any subcategory icon is "sound". ConvertToCategoryAsync sets
            // that icon for every loaded sound name except "off".
            item.SoundIcon = item.NotificationSubCategories.Any(x => x.SoundIcon == "sound") ? "sound" : "sound_off";
            item.SoundName = item.NotificationSubCategories.Any(x => x.SoundIcon == "sound") ? "On" : "Off";
            item.SoundNameOpacity = item.NotificationSubCategories.Any(x => x.IsChecked) ? 0.9 : 0.5;
            item.IsImportant = item.NotificationSubCategories.Any(x => x.IsImportant);
            item.TitleColor = item.NotificationSubCategories.Any(x => x.IsChecked) ? TitleColor : InformationTextColor;
            item.NameFontAttributes = item.NotificationSubCategories.Any(x => x.IsChecked) ? FontAttributes.Bold : FontAttributes.None;
        }
    }
    
    /// <summary>
    /// Initializes a manage categories list with the given list of categories and subscriptions.
    /// </summary>
    /// <param name="allCategories">List of DataSyncNotificationCategoryDto</param>
    /// <param name="allSubscriptions">List of DataSyncUserSubscriptionDto</param>
    /// <returns>Task that when completed contains ObservableCollection of NotificationCategory</returns>
    private async Task<ObservableCollection<NotificationCategory>> InitializeManageCategoriesList(
        List<DataSyncNotificationCategoryDto> allCategories,
        List<DataSyncUserSubscriptionDto> allSubscriptions)
    {
        try
        {
            // Categories left with no visible subcategories are dropped here and never reach the
            // page. On failure an empty collection is returned instead of throwing.
            return (await GetCategoryModels(allCategories, allSubscriptions))
                .Where(x => x.NotificationSubCategories.Any())
                .ToObservableCollection();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Initialization of manage categories list failed.", nameof(InitializeManageCategoriesList));
        }

        return new();
    }

    #region Messages
    private void HandleStateHasChangedMessage(object recipient, StateHasChangedMessage message)
    {
        // Tells bindings to re-read the theme- and font-size-dependent properties after the shared
        // configuration changes.
        OnPropertyChanged(nameof(NavBarBackground));
        OnPropertyChanged(nameof(TitleColor));
        OnPropertyChanged(nameof(ButtonSaveTextColor));
        OnPropertyChanged(nameof(MainBackground));
        OnPropertyChanged(nameof(SectionBorderColor));
        OnPropertyChanged(nameof(PageDescriptionColor));
        OnPropertyChanged(nameof(SecondaryItemFontSize));
        OnPropertyChanged(nameof(BtnSaveEnabledBackgroundColor));
        OnPropertyChanged(nameof(BtnSaveDisabledBackgroundColor));
        OnPropertyChanged(nameof(ChevronLeftIconSource));
        OnPropertyChanged(nameof(InformationTextColor));
        OnPropertyChanged(nameof(ItemFontSize));
        OnPropertyChanged(nameof(InfoIconSource));
        OnPropertyChanged(nameof(InfoIconSize));
        OnPropertyChanged(nameof(CheckboxIconSize));
        OnPropertyChanged(nameof(IconSize));
        OnPropertyChanged(nameof(NavBarHeight));
    }

    private void HandleIsNotificationsAllowedChanded(object recipient, IsNotificationsAllowedMessage message)
    {
        // A null message, or one arriving while the first-time flag is set, changes nothing and
        // leaves the unsaved-changes flag as it was.
        if (message == null || _isFistTimePopupAppears)
        {
            return;
        }

        switch (_notificationEntityType)
        {
            case NotificationEntityType.NotificationCategory:
                {
                    // A category toggle cascades: the category and every one of its subcategories
                    // take the new value and the matching color, opacity and weight.
                    _categoryToChange.IsChecked = message.IsAllowed;
                    _categoryToChange.TitleColor = message.IsAllowed ? TitleColor : InformationTextColor;
                    _categoryToChange.SoundNameOpacity = message.IsAllowed ? 0.9 : 0.5;
                    _categoryToChange.NameFontAttributes = message.IsAllowed ? FontAttributes.Bold : FontAttributes.None;
                    foreach (var item in _categoryToChange.NotificationSubCategories)
                    {
                        item.IsChecked = message.IsAllowed;
                        item.TitleColor = message.IsAllowed ? TitleColor : InformationTextColor;
                        item.SoundNameOpacity = message.IsAllowed ? 0.9 : 0.5;
                        item.NameFontAttributes = message.IsAllowed ? FontAttributes.Bold : FontAttributes.None;
                    }

                    break;
                }

            case NotificationEntityType.NotificationSubcategory:
                {
                    // A subcategory toggle changes only that item. The parent is then recomputed
                    // from all its siblings, so turning off the last checked subcategory also
                    // unchecks the category.
                    _subCategoryToChange.IsChecked = message.IsAllowed;
                    _subCategoryToChange.TitleColor = message.IsAllowed ? TitleColor : InformationTextColor;
                    _subCategoryToChange.SoundNameOpacity = message.IsAllowed ? 0.9 : 0.5;
                    _subCategoryToChange.NameFontAttributes = message.IsAllowed ? FontAttributes.Bold : FontAttributes.None;

                    // Update Categoy IsChecked property also
                    var category = Categories
                        .Where(x => x.Id == _subCategoryToChange.NotificationCategoryId)
                        .FirstOrDefault();

                    if (category is null)
                    {
                        // When no parent is found, the handler returns before the unsaved-changes
                        // check runs.
                        return;
                    }

                    var containsSelected = category.NotificationSubCategories
                        .Any(x => x.IsChecked);
                    category.IsChecked = containsSelected;
                    category.TitleColor = containsSelected ? TitleColor : InformationTextColor;
                    category.NameFontAttributes = containsSelected ? FontAttributes.Bold : FontAttributes.None;
                    category.SoundNameOpacity = containsSelected ? 0.9 : 0.5;

                    break;
                }
        }

        // IsAnyUnsavedChanges already writes this same flag and raises IsSaveButtonDisabled, and
        // this line stores its result again.
        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = !IsAnyUnsavedChanges();
    }
    #endregion

    private void HandleSetAsImportantNotificationsChanded(object recipient, SetAsImportantNotificationsMessage message)
    {
        if (message == null || _isFistTimePopupAppears)
        {
            return;
        }

        switch (_notificationEntityType)
        {
            case NotificationEntityType.NotificationCategory:
                {
                    // Uses the same cascade rule as the allowed message, but for the importance
                    // flag only. Styling is not touched here.
                    _categoryToChange.IsImportant = message.IsImportant;
                    foreach (var item in _categoryToChange.NotificationSubCategories)
                    {
                        item.IsImportant = message.IsImportant;
                    }

                    break;
                }

            case NotificationEntityType.NotificationSubcategory:
                {
                    _subCategoryToChange.IsImportant = message.IsImportant;

                    // Update Categoy IsImportant property also
                    var category = Categories
                        .Where(x => x.Id == _subCategoryToChange.NotificationCategoryId)
                        .FirstOrDefault();
                    
                    if (category is null)
                    {
                        return;
                    }

                    // The parent is important when any of its subcategories is important.
                    category.IsImportant = category.NotificationSubCategories
                        .Any(x => x.IsImportant);
                    break;
                }
        }

        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = !IsAnyUnsavedChanges();
    }

    /// <summary>
    /// Persists the notification sub-category settings of the selected entities to the local data sync database.
    /// Syncing request is pushed to the server.
    /// </summary>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task PersistSubCategoriesSelection()
    {
        try
        {
            // Reads subscriptions fresh from the store and updates only those whose subcategory
            // appears on the page. Subcategories without a stored subscription are never written,
            // so no new subscription is created here.
            var allSubscriptions = await _dataSyncClient .GetUserSubscriptionsAsync();
            foreach (var subscription in allSubscriptions)
            {
                var subCategory = Categories
                    .SelectMany(s => s.NotificationSubCategories)
                    .FirstOrDefault(x => x.Id == subscription.NotificationSubCategoryId);

                // ShouldSkipUpdate avoids a store write when all three values already match the
                // page.
                if (subCategory is not null && !ShouldSkipUpdate(subscription, subCategory))
                {
                    subscription.IsActive = subCategory.IsChecked;
                    subscription.IsHighPriority = subCategory.IsImportant;
                    subscription.Sound = subCategory.SoundName;
                    await _dataSyncClient .UpdateSubscriptionForCurrentUserAsync(subscription);
                }
            }

            // After the local updates, asks the data sync client to push the current user's
            // subscriptions to the server.
            _dataSyncClient.PushSubscriptionsForCurrentUserAsync();
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so SaveSelectedCategories goes on to close the
            // page even when persisting fails.
            _logger.LogError(ex, "Persisting subcategories failed.", nameof(PersistSubCategoriesSelection));
        }
    }

    /// <summary>
    /// Determines whether the notification sub-category update should be skipped.
    /// </summary>
    /// <param name="subscription">The user subscription data</param>
    /// <param name="subCategory">The notification sub-category data.</param>
    /// <returns>True if the update should be skipped; otherwise, false.</returns>
    private bool ShouldSkipUpdate(DataSyncUserSubscriptionDto subscription, NotificationSubCategory subCategory)
    {
        // Compares active state, priority and sound name. A stored subscription that is active,
        // not high priority, with sound "chime", matched against a subcategory that is checked,
        // not important, with "chime", returns true, so nothing is written.
        return subscription.IsActive == subCategory.IsChecked &&
            subscription.IsHighPriority == subCategory.IsImportant &&
            subscription.Sound == subCategory.SoundName;
    }

    /// <summary>
    /// Retrieves the category models for the given collection of data sync category DTOs and subscription DTO list.
    /// </summary>
    /// <param name="allCategoriesDto">List of DataSyncNotificationCategoryDto.</param>
    /// <param name="allSubscriptions">List of DataSyncUserSubscriptionDto.</param>
    /// <returns>The category model.</returns>
    private async Task<IEnumerable<NotificationCategory>> GetCategoryModels(IEnumerable<DataSyncNotificationCategoryDto> allCategoriesDto,
        List<DataSyncUserSubscriptionDto> allSubscriptions)
    {
        // Categories are sorted by CategoryOrderBy and each is converted by its own concurrent
        // task. WhenAll returns results in task-list order, so the sort survives.
        return await Task.WhenAll((from c in allCategoriesDto
                                   orderby c.CategoryOrderBy
                                   select ConvertToCategoryAsync(c, allSubscriptions)).ToList());
    }

    /// <summary>
    /// Converts a DataSyncNotificationCategoryDto object to a NotificationCategory object.
    /// </summary>
    /// <param name="categoryDto">The DataSyncNotificationCategoryDto object to convert.</param>
    /// <param name="allSubscriptions">List of DataSyncUserSubscriptionDto.</param>
    private async Task<NotificationCategory> ConvertToCategoryAsync(DataSyncNotificationCategoryDto categoryDto, List<DataSyncUserSubscriptionDto> allSubscriptions)
    {
        // Makes one subcategory query per category, and hidden subcategories are dropped before
        // the models are built.
        var subCategoriesDto = (await _dataSyncClient .GetSubcategoriesAsync(categoryDto.Id))
            .Where(x => x.IsVisible).ToList();

        // Each category starts with the theme's chevron rotated 270 degrees, and its subcategories
        // are sorted by OrderBy.
        return new NotificationCategory
        {
            Id = categoryDto.Id,
            Name = categoryDto.Name,
            ArrowImageSource = ChevronLeftIconSource,
            ArrowRotation = 270,
            NotificationSubCategories = subCategoriesDto.Select(s =>
            {
                // The first subscription whose NotificationSubCategoryId matches supplies the
                // checked, important and sound state. Without a match, the subcategory gets
                // unchecked defaults with an empty sound name.
                var subscription = allSubscriptions.FirstOrDefault(x => x.NotificationSubCategoryId == s.Id);
                if (subscription is not null)
                {
                    // The display name replaces hyphens with spaces and title-cases the result in
                    // the current culture, so "soft-chime" becomes "Soft Chime". The icon is
                    // "sound" for any name other than exactly "off".
                    var soundName = subscription?.Sound;
                    return new NotificationSubCategory
                    {
                        Id = s.Id,
                        IsVisible = s.IsVisible,
                        IsChecked = subscription.IsActive,
                        Name = s.Name,
                        IsImportant = subscription.IsHighPriority,
                        SoundName = soundName,
                        DisplayName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(soundName.Replace('-', ' ')),
                        SoundIcon = soundName != "off" ? "sound" : "sound_off",
                        OrderBy = s.SubCategoryOrderBy,
                        NotificationCategoryId = s.NotificationCategoryId,
                        SoundNameOpacity = subscription.IsActive ? 0.9 : 0.5,
                        TitleColor = subscription.IsActive ? TitleColor : InformationTextColor,
                        NameFontAttributes = subscription.IsActive ? FontAttributes.Bold : FontAttributes.None
                    };
                }

                // if db subscription does not exist return default values
                return new NotificationSubCategory
                {
                    Id = s.Id,
                    IsVisible = s.IsVisible,
                    IsChecked = false,
                    Name = s.Name,
                    IsImportant = false,
                    SoundName = string.Empty,
                    DisplayName = string.Empty,
                    SoundIcon = "sound_off",
                    OrderBy = s.SubCategoryOrderBy,
                    NotificationCategoryId = s.NotificationCategoryId,
                    SoundNameOpacity = 0.5,
                    TitleColor = InformationTextColor,
                    NameFontAttributes = FontAttributes.None
                };
            }).OrderBy(x => x.OrderBy).ToObservableCollection()
        };
    }

    #region Commands
    public ICommand Category_Tapped
    {
        // Each read of a command property creates a new Command instance. Categories are matched
        // by name, so with duplicate names the first one wins.
        get => new Command((p) =>
        {
            var categoryItemName = p as string;
            var categoryItem = Categories.Where(x => x.Name == categoryItemName).FirstOrDefault();

            if (categoryItem is null)
            {
                return;
            }

            ViewModelSharedCommands.CategoryTapped(categoryItem);
        });
    }

    public ICommand Category_CheckedChanged => new Command((p) =>
    {
        var categoryItemName = p as string;
        var category = Categories.Where(x => x.Name == categoryItemName).FirstOrDefault();

        if (category is null)
        {
            return;
        }

        // Records the category as the popup target and clears the subcategory target, so replies
        // take the category branch.
        _categoryToChange = category;
        _subCategoryToChange = null;
        _notificationEntityType = NotificationEntityType.NotificationCategory;

        // Seeds the shared popup state from the category: its checked and important values, and a
        // sound button shown as on when any subcategory has sound.
        _mainLayoutViewModel.IsCategoryPopup = true;
        _mainLayoutViewModel.IsNotificationsAllowed = category.IsChecked;
        _mainLayoutViewModel.IsImportant = category.IsImportant;
        _mainLayoutViewModel.PopupBtnSoundSource = category.NotificationSubCategories.Any(x => x.SoundIcon == "sound") ?
            _mainLayoutViewModel.PopupSoundButtonOnIconSource : _mainLayoutViewModel.PopupSoundButtonOffIconSource;

        // The flag stays true only while the open message is sent, so allowed or important
        // messages handled during that send are ignored. Replies after the send returns are
        // applied to the target.
        _isFistTimePopupAppears = true;
        _weakReferenceMessengerWrapper.SendMessage(new OpenNotificationsSetupPopupMessage());
        _isFistTimePopupAppears = false;
    });

    public ICommand SubCategory_CheckedChanged => new Command((p) =>
    {
        var subcategoryId = p as string;
        // Finds the subcategory by Id across all categories, then finds its parent by
        // NotificationCategoryId.
        var subCategory = Categories?.SelectMany(s => s.NotificationSubCategories).Where(x => x.Id == subcategoryId).FirstOrDefault();

        if (subCategory is null)
        {
            return;
        }

        _subCategoryToChange = subCategory;
        _notificationEntityType = NotificationEntityType.NotificationSubcategory;
        _categoryToChange = Categories
            .Where(x => x.Id == subCategory.NotificationCategoryId)
            .FirstOrDefault();

        // Seeds the popup with the subcategory's own values and sound display name, and marks this
        // as a subcategory popup.
        _mainLayoutViewModel.IsNotificationsAllowed = subCategory.IsChecked;
        _mainLayoutViewModel.IsImportant = subCategory.IsImportant;
        _mainLayoutViewModel.PopupSubCategoryBtnSoundSource = subCategory.SoundIcon;
        _mainLayoutViewModel.PopupSubCategorySoundName = subCategory.DisplayName;
        _mainLayoutViewModel.IsCategoryPopup = false;

        _isFistTimePopupAppears = true;
        _weakReferenceMessengerWrapper.SendMessage(new OpenNotificationsSetupPopupMessage());
        _isFistTimePopupAppears = false;
    });

    public ICommand CategoryApplySoundTapped
    {
        get => new Command(async (p) =>
        {
            var categoryItemName = p as string;
            var category = Categories.Where(x => x.Name == categoryItemName).FirstOrDefault();

            if (category is null)
            {
                return;
            }

            // Uses the same target selection as Category_CheckedChanged, then opens the sound page
            // directly instead of the popup.
            _categoryToChange = category;
            _subCategoryToChange = null;
            _notificationEntityType = NotificationEntityType.NotificationCategory;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                IsLoading = true;
                await _mainPageNavigation.OpenPageAsync(new SelectNotificationSoundPage(_notificationsSoundManagingViewModel,
                        _mainLayoutViewModel,
                        _mainPageNavigation,
                        _categoryToChange,
                        _subCategoryToChange,
                        _notificationEntityType,
                        _statusBarService));
                IsLoading = false;
            });
        });
    }

    public ICommand SubCategoryApplySoundTapped
    {
        get => new Command(async (p) =>
        {
            var subcategoryId = p as string;
            // Sets the subcategory and its parent as targets before opening the sound page.
            _subCategoryToChange = Categories.SelectMany(s => s.NotificationSubCategories).Where(x => x.Id == subcategoryId).FirstOrDefault();
            _notificationEntityType = NotificationEntityType.NotificationSubcategory;
            _categoryToChange = Categories
            .Where(x => x.Id == _subCategoryToChange.NotificationCategoryId)
            .FirstOrDefault();

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                IsLoading = true;
                await _mainPageNavigation.OpenPageAsync(new SelectNotificationSoundPage(_notificationsSoundManagingViewModel,
                        _mainLayoutViewModel,
                        _mainPageNavigation,
                        _categoryToChange,
                        _subCategoryToChange,
                        _notificationEntityType,
                        _statusBarService));
                IsLoading = false;
            });
        });
    }

    public ICommand SaveSelectedCategories
    {
        get => new Command(async () =>
        {
            // The shared flag is marked unchanged before persisting, so the save button stays
            // disabled even after IsLoading is cleared.
            IsLoading = true;
            _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
            OnPropertyChanged(nameof(IsSaveButtonDisabled));
            // Persisting comes first, then listeners are notified, then the status bar is told to
            // update, then the page is closed. IsLoading is cleared last.
            await PersistSubCategoriesSelection();
            OnCategoriesSaved?.Invoke();
            _weakReferenceMessengerWrapper.SendMessage(new UpdateStatusBarMessage(true));
            await _mainPageNavigation.ClosePageAsync(true);
            IsLoading = false;
        });
    }
    #endregion

    #region IDisposable
    public void Dispose()
    {
        // Follows the standard dispose pattern. It removes all five registrations made in
        // InitializePage, so the handlers stop editing this instance.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // _disposed makes any repeated call do nothing.
        if (!_disposed)
        {
            if (disposing)
            {
                WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<IsNotificationsAllowedMessage>(this);
                WeakReferenceMessenger.Default.Unregister<SetAsImportantNotificationsMessage>(this);
                WeakReferenceMessenger.Default.Unregister<SetupNotificationsPopupDisappearingMessage>(this);
                WeakReferenceMessenger.Default.Unregister<ApplyNotificationSoundMessage>(this);
            }

            _disposed = true;
        }
    }
    #endregion
    /// <summary>
    /// Walks the snapshot and compares it with live items by Id, skipping items missing on either
    /// side. The first difference in IsImportant, IsChecked or SoundName, at category or
    /// subcategory level, marks the shared flag changed and returns true. For example, a
    /// subcategory unchecked in the snapshot but checked now returns true and enables saving.
    /// </summary>
    public bool IsAnyUnsavedChanges()
    {
        foreach (var item in _intialCategories)
        {
            var category = Categories
                .Where(x => x.Id == item.Id)
                .FirstOrDefault();

            if (category is null)
            {
                continue;
            }

            // The category level is compared first. Category values are derived from their
            // subcategories, so a subcategory change often shows up here already.
            if (item.IsImportant != category.IsImportant ||
                item.IsChecked != category.IsChecked ||
                item.SoundName != category.SoundName)
            {
                _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = false;
                OnPropertyChanged(nameof(IsSaveButtonDisabled));
                return true;
            }

            foreach (var subItem in item.NotificationSubCategories)
            {
                var subCategory = category.NotificationSubCategories
                .Where(x => x.Id == subItem.Id)
                .FirstOrDefault();

                if (subCategory is null)
                {
                    continue;
                }

                if (subItem.IsImportant != subCategory.IsImportant ||
                subItem.IsChecked != subCategory.IsChecked ||
                subItem.SoundName != subCategory.SoundName)
                {
                    _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = false;
                    OnPropertyChanged(nameof(IsSaveButtonDisabled));
                    return true;
                }
            }
        }

        // No difference was found, so the flag is set back to unchanged. Reverting an edit
        // therefore disables the save button again.
        _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
        OnPropertyChanged(nameof(IsSaveButtonDisabled));
        return false;
    }
}
