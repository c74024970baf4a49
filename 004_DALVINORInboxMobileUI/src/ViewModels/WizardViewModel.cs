/*
 * Backs a setup wizard screen by tracking biometric opt-in, skip button visibility, a confirmation
 * popup and the continue button label as bindable state. Changing IsBiometricEnabled writes the
 * "isBioEnabled" preference at once, then either notifies subscribers through OnShowHideSnackBar
 * or opens the confirmation popup.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class WizardViewModel : ViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Kept here because the base class field for the same service is private.
        /// </summary>
        private readonly IPreferencesService _preferencesService;
        private bool _isBiometricEnabled;
        private bool _isSkipButtonVisible;
        [ObservableProperty]
        private bool _isConfirmationPopupVisible;

        /// <summary>
        /// Raised only with true, right after biometrics are enabled; subscribers decide what the
        /// snackbar shows.
        /// </summary>
        public event Action<bool> OnShowHideSnackBar;
        #endregion

        #region Public Properties
        /// <summary>
        /// Each set writes the preference and fires its follow-up, even when the value is
        /// unchanged; turning it off stores false before the popup is answered.
        /// </summary>
        public bool IsBiometricEnabled
        {
            get => _isBiometricEnabled;
            set
            {
                SetProperty(ref _isBiometricEnabled, value);
                if (value)
                {
                    _preferencesService.Set("isBioEnabled", true);
                    OnShowHideSnackBar?.Invoke(true);
                }
                else
                {
                    _preferencesService.Set("isBioEnabled", false);
                    IsConfirmationPopupVisible = true;
                }
            }
        }

        public bool IsSkipButtonVisible
        {
            get => _isSkipButtonVisible;
            set
            {
                SetProperty(ref _isSkipButtonVisible, value);
            }
        }

        /// <summary>
        /// Generated as ContinueButtonText with change notification; starts as "Continue".
        /// </summary>
        [ObservableProperty]
        private string _continueButtonText = "Continue";
        #endregion

        #region Constructor
        public WizardViewModel(IMainPageNavigationWrapper mainPageNavigationWrapper, IDataSyncClient dataSyncClient, IPreferencesService preferencesService, IApplicationLifeCycleState applicationLifeCycleState, ILogger logger, IUserConfigurationService userConfigurationService)
              : base(mainPageNavigationWrapper, dataSyncClient, preferencesService, applicationLifeCycleState, logger, userConfigurationService)
        {
            _preferencesService = preferencesService;
            // Starts the popup hidden.
            IsConfirmationPopupVisible = false;
        }
        #endregion
    }
}
