/*
 * View model for the page where the user picks one notification sound for a whole category or for
 * a single subcategory. The caller sets Category, SubCategory and NotificationEntityType, then
 * calls InitializePage. That call builds a radio list from NotificationSounds and marks the
 * currently stored sound. Tapping an entry through Sound_CheckedChanged plays a preview, makes
 * that entry the only checked one, and updates the shared unsaved-changes flag on
 * MainLayoutViewModel. SaveSound writes the choice back into the category model and the main
 * layout popup state, then closes the page. Theme and font-size bindings are re-raised when a
 * StateHasChangedMessage arrives, until Dispose unregisters the handler.
 */
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.Models;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Plugin.Maui.Audio;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DALVINOR.Inbox.Mobile.UI.Pages.NotificationsSoundManaging.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class NotificationsSoundManagingViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Holds the sound name marked when the page loaded; Sound_CheckedChanged compares each tap
        /// against it. It stays null if nothing was marked, so any tap then counts as a change.
        /// </summary>
        private string _initialNotificationSound;
        /// <summary>
        /// Shared layout view model that holds the unsaved-changes flag, the user's theme and font
        /// configuration, and the popup button state that SaveSound writes.
        /// </summary>
        private readonly MainLayoutViewModel _mainLayoutViewModel;
        private readonly IMainPageNavigationWrapper _mainPageNavigation;
        /// <summary>
        /// Holds the last preview player so a running preview can be stopped before the next one
        /// starts.
        /// </summary>
        private IAudioPlayer _audioPlayer;
        private bool _isSoundEnabledInSilentMode;
        private bool _disposed = false;
        [ObservableProperty]
        private string _allCbImageSource;
        [ObservableProperty]
        private List<NotificationSound> _soundList = new List<NotificationSound>();
        private bool _isLoading;
        [ObservableProperty]
        private ObservableCollection<NotificationCategory> _notificationCategories;
        [ObservableProperty]
        private double _categoryCellHeight = 56;
        [ObservableProperty]
        private bool _isButtonsEnabled;

        /// <summary>
        /// Also re-raises IsSaveButtonDisabled, because that value depends on IsLoading.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                SetProperty(ref _isLoading, value);
                OnPropertyChanged(nameof(IsSaveButtonDisabled));
            }
        }
        /// <summary>
        /// Category, SubCategory and NotificationEntityType must be set before InitializePage.
        /// Category is read in SaveSound for both entity types, so it must not be null even in
        /// subcategory mode.
        /// </summary>
        public NotificationCategory Category { get; set; }
        public NotificationSubCategory SubCategory { get; set; }
        public NotificationEntityType NotificationEntityType { get; set; }
        /// <summary>
        /// Save stays disabled while the selection equals the loaded sound or while loading is in
        /// progress.
        /// </summary>
        public bool IsSaveButtonDisabled => _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged || IsLoading;
        /// <summary>
        /// Maps the font size setting to a height: Large gives 68, Small gives 60, and anything
        /// else gives 64. The size properties below follow the same three-way pattern.
        /// </summary>
        public double NavBarHeight
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 68 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 60 : 64;
        }
        public double IconSize
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 26 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 22 : 24;
        }
        public double CheckboxIconSize
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 42 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 38 : 40;
        }
        public double SoundIconSize
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 18 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 14 : 16;
        }
        public double ItemFontSize
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 18 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 14 : 16;
        }
        public double ItemSoundFontSize
        {
            get =>
            _mainLayoutViewModel.UserApplicationConfiguration.FontSize == ApplicationFontSizes.Large ? 16 :
                UserApplicationConfiguration.FontSize == ApplicationFontSizes.Small ? 12 : 14;
        }
        /// <summary>
        /// Each colour property picks a light or dark resource key by IsDark and looks it up in the
        /// application resources. The "as" cast yields null if that resource is not a Color.
        /// </summary>
        public Color NavBarBackground
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["Primary"] as Color;
                else
                    return Application.Current.Resources["BoldDark"] as Color;
            }
        }


        public Color TitleColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["TextPrimary"] as Color;
                else
                    return Application.Current.Resources["Primary"] as Color;
            }
        }
        public Color ButtonSaveTextColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["Primary"] as Color;
                else
                    return Application.Current.Resources["PrimaryDark"] as Color;
            }
        }

        public Color MainBackground
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["Primary"] as Color;
                else
                    return Application.Current.Resources["PrimaryDark"] as Color;
            }
        }
        public Color SectionBorderColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["BorderStrokeOutline"] as Color;
                else
                    return Application.Current.Resources["BorderStrokeOutlineDark"] as Color;
            }
        }
        public Color PageDescriptionColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["TextSecondary"] as Color;
                else
                    return Application.Current.Resources["TextMenuItemDark"] as Color;
            }
        }
        public Color SoundTitleColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["TextTertiary"] as Color;
                else
                    return Application.Current.Resources["TextMenuTitleDark"] as Color;
            }
        }
        public Color BtnSaveEnabledBackgroundColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["MainInteraction"] as Color;
                else
                    return Application.Current.Resources["MainInteractionDark"] as Color;
            }
        }
        public Color BtnSaveDisabledBackgroundColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["BorderStrokeOutline"] as Color;
                else
                    return Application.Current.Resources["BorderStrokeOutlineDark"] as Color;
            }
        }

        public Color LoaderColor
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return Application.Current.Resources["MainInteraction"] as Color;
                else
                    return Application.Current.Resources["MainInteractionDark"] as Color;
            }
        }
        public string ChevronLeftIconSource
        {
            get
            {
                if (!_mainLayoutViewModel.UserApplicationConfiguration.IsDark)
                    return "shevron_left";
                else
                    return "shevron_left_dark";
            }
        }
        public event Action OnCategoriesLoaded;
        public event Action OnCategoriesSaved;
        public event Action OnNavigatedToSoundsPage;
        /// <summary>
        /// Two navigation wrappers are injected. The first goes to the base class; the second is
        /// kept to close this page after saving.
        /// </summary>
        public NotificationsSoundManagingViewModel(
    IMainPageNavigationWrapper mainPageNavigationWrapper, IPreferencesService preferencesService,
    IDataSyncClient dataSyncClient, MainLayoutViewModel mainLayoutViewModel,
    IApplicationLifeCycleState applicationLifeCycleState, ILogger logger, IMainPageNavigationWrapper mainPageNavigation,
    IUserConfigurationService userConfigurationService)
    : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService)
        {
            _mainLayoutViewModel = mainLayoutViewModel;
            _mainPageNavigation = mainPageNavigation;
        }

        /// <summary>
        /// The order matters here. SoundList must be rebuilt before UpdateSoundIcon marks an entry,
        /// and both run before OnNavigatedToSoundsPage fires, so listeners see the prepared list.
        /// </summary>
        public async Task InitializePage()
        {
            // Resets the shared flag so Save starts disabled on every visit.
            _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = true;
            IsLoading = true;
            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type, and this page can be initialized more than once.
            if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, HandleStateHasChangedMessage);
            }
            CreateSoundList();
            UpdateSoundIcon();
            NotificationCategories = [];
            OnNavigatedToSoundsPage?.Invoke();

            IsLoading = false;
        }

        /// <summary>
        /// Re-raises every theme- and font-size-dependent property, so bindings re-read the
        /// configuration after it changes elsewhere.
        /// </summary>
        private void HandleStateHasChangedMessage(object recipient, StateHasChangedMessage message)
        {
            OnPropertyChanged(nameof(NavBarBackground));
            OnPropertyChanged(nameof(TitleColor));
            OnPropertyChanged(nameof(ButtonSaveTextColor));
            OnPropertyChanged(nameof(MainBackground));
            OnPropertyChanged(nameof(SectionBorderColor));
            OnPropertyChanged(nameof(PageDescriptionColor));
            OnPropertyChanged(nameof(SoundTitleColor));
            OnPropertyChanged(nameof(BtnSaveEnabledBackgroundColor));
            OnPropertyChanged(nameof(BtnSaveDisabledBackgroundColor));
            OnPropertyChanged(nameof(ChevronLeftIconSource));
            OnPropertyChanged(nameof(ItemSoundFontSize));
            OnPropertyChanged(nameof(ItemFontSize));
            OnPropertyChanged(nameof(SoundIconSize));
            OnPropertyChanged(nameof(CheckboxIconSize));
            OnPropertyChanged(nameof(IconSize));
            OnPropertyChanged(nameof(NavBarHeight));
        }

        /// <summary>
        /// Rebuilds SoundList with every entry unchecked and showing the unchecked radio image, in
        /// the order NotificationSounds returns.
        /// </summary>
        private void CreateSoundList()
        {
            SoundList.Clear();
            foreach (var sound in NotificationSounds.GetNotificationSounds())
            {
                var soundItem = new NotificationSound
                {
                    SoundName = sound,
                    IsChecked = false,
                    ImageSource = "radio_button_light"
                };
                SoundList.Add(soundItem);
            }

        }

        /// <summary>
        /// In category mode, a stored "Off" marks "off". Otherwise an entry is marked only when all
        /// subcategories share one sound. Example: subcategories "pop","pop" give the distinct set
        /// {"pop"}, so "pop" is marked. "pop","tick" give two names, and no subcategories give
        /// zero, so nothing is marked. In subcategory mode, the subcategory's own sound is marked.
        /// </summary>
        private void UpdateSoundIcon()
        {
            if (NotificationEntityType == NotificationEntityType.NotificationCategory)
            {
                if (Category.SoundName == "Off")
                {
                    SetIconToChecked("off");
                }
                else
                {
                    var names = Category.NotificationSubCategories.Select(x => x.SoundName).Distinct();
                    if (names.Count() == 1)
                    {
                        var name = names.FirstOrDefault();
                        SetIconToChecked(name);
                    }
                }
            }
            if (NotificationEntityType == NotificationEntityType.NotificationSubcategory)
            {
                SetIconToChecked(SubCategory.SoundName);
            }
        }

        /// <summary>
        /// Only the image changes here; IsChecked stays false. The match is exact and
        /// case-sensitive, so an unknown name leaves every entry unmarked and
        /// _initialNotificationSound unchanged.
        /// </summary>
        private void SetIconToChecked(string soundName)
        {
            var sound = SoundList.FirstOrDefault(x => x.SoundName == soundName);
            if (sound != null)
            {
                sound.ImageSource = "radio_button_checked_light";
                _initialNotificationSound = sound.SoundName;
            }
        }

        /// <summary>
        /// A new Command is built each time the property is read.
        /// </summary>
        public ICommand SaveSound => new Command(async () =>
        {
            IsLoading = true;
            // IsChecked is set only by Sound_CheckedChanged. If the user never tapped an entry, no
            // item is found and the page closes without writing anything.
            var sound = SoundList.Where(x => x.IsChecked).FirstOrDefault();
            if (sound == null)
            {
                await _mainPageNavigation.ClosePageAsync(true);
                IsLoading = false;
                return;
            }

            switch (NotificationEntityType)
            {
                // Applies the choice to every subcategory and switches the popup's sound button
                // between its on and off icons.
                case NotificationEntityType.NotificationCategory:
                    foreach (var subCategory in Category.NotificationSubCategories)
                    {
                        subCategory.SoundName = sound.SoundName;
                        subCategory.DisplayName = sound.DisplayName;
                        subCategory.SoundIcon = sound.SoundName != "off" ? "sound" : "sound_off";
                    }

                    _mainLayoutViewModel.PopupBtnSoundSource = sound.SoundName != "off" ? _mainLayoutViewModel.PopupSoundButtonOnIconSource : _mainLayoutViewModel.PopupSoundButtonOffIconSource;
                    break;
                // Writes only this subcategory, plus the popup's subcategory name and icon.
                case NotificationEntityType.NotificationSubcategory:
                    SubCategory.SoundName = sound.SoundName;
                    SubCategory.DisplayName = sound.DisplayName;
                    SubCategory.SoundIcon = sound.SoundName != "off" ? "sound" : "sound_off";
                    _mainLayoutViewModel.PopupSubCategorySoundName = sound.DisplayName;
                    _mainLayoutViewModel.PopupSubCategoryBtnSoundSource = sound.SoundName != "off" ? "sound" : "sound_off";
                    break;
                default:
                    break;
            }
            // Recomputes the category summary for both entity types. Example: subcategory icons
            // "sound_off","sound" give "On"/"sound"; all "sound_off" gives "Off"/"sound_off".
            Category.SoundName = Category.NotificationSubCategories.Any(x => x.SoundIcon == "sound") ? "On" : "Off";
            Category.SoundIcon = Category.NotificationSubCategories.Any(x => x.SoundIcon == "sound") ? "sound" : "sound_off";
            await _mainPageNavigation.ClosePageAsync(true);
            IsLoading = false;
        });



        /// <summary>
        /// Expects the tapped NotificationSound as the command parameter.
        /// </summary>
        public ICommand Sound_CheckedChanged => new Command(async (p) =>
        {
            var soundItem = p as NotificationSound;
            soundItem.IsChecked = true;
            soundItem.ImageSource = "radio_button_checked_light";

            // Stops any running preview, so two previews never overlap.
            if (_audioPlayer != null && _audioPlayer.IsPlaying)
            {
                _audioPlayer.Stop();
            }
            // The "off" entry plays nothing. Any other name loads "<name>.wav" from the app
            // package; for example, "pop" opens "pop.wav".
            if (soundItem.SoundName != "off")
            {
                var audioManager = AudioManager.Current;
                var audioStream = await FileSystem.OpenAppPackageFileAsync(soundItem.SoundName + ".wav");
                _audioPlayer = audioManager.CreatePlayer(audioStream);
                _audioPlayer.Play();
            }

            // Unchecks every other entry by name, so exactly one entry stays checked. ToList takes
            // a snapshot before the loop modifies items.
            foreach (var sound in SoundList.Where(x => x.SoundName != soundItem.SoundName).ToList())
            {
                sound.IsChecked = false;
                sound.ImageSource = "radio_button_light";
            }
            // Example: if the loaded sound was "tick", tapping "pop" sets false and enables Save;
            // tapping "tick" again sets true and disables it.
            _mainLayoutViewModel.UnSavedSettingsChanges.SettingsNotChanged = soundItem.SoundName == _initialNotificationSound;
            _mainLayoutViewModel.UnSavedSettingsChanges.IsBlazorPage = false;
            // The flag lives on another object, so this view model must raise the change itself.
            OnPropertyChanged(nameof(IsSaveButtonDisabled));
        });

        private void EnablePlaySoundsInSilentMode()
        {
        }

        /// <summary>
        /// Standard dispose pattern. Finalization is suppressed because Dispose(true) has already
        /// done the cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing. The messenger handler is removed only on the
        /// explicit Dispose path, and after that theme changes no longer reach this page.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {

                if (disposing)
                {
                    WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
                }
                _disposed = true;
            }
        }
    }
}
