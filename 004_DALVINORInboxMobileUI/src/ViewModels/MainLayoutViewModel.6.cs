using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DALVINOR.Inbox.Mobile.Core.DataService;
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.Models.Notification;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.Services;
using DALVINOR.Inbox.Mobile.UI.Services.Domain;
using System.Diagnostics.CodeAnalysis;
using DALVINOR.Inbox.Mobile.DataService;
using DALVINOR.Inbox.Mobile.Core.Domain.Message;
using DALVINOR.Inbox.Mobile.Infrastructure.Domain;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants.Notification;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants.Notification.Application;
using DALVINOR.Inbox.Mobile.Infrastructure.Message.NotificationSync.Constants;
using System.Collections.ObjectModel;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants.Notification.Contributions;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants.Notification.Message;
using Microsoft.Maui.ApplicationModel;
using DALVINOR.Inbox.Mobile.UI.Services.AppDataService;
using DALVINOR.Inbox.Mobile.Infrastructure.Message;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants.Notification.Hub;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using DALVINOR.Inbox.Mobile.UI.Pages.Constants;
using DALVINOR.Inbox.Mobile.Infrastructure.Domain.Identity;
using DALVINOR.Inbox.Mobile.UI.Common;
using static DALVINOR.Inbox.Mobile.CoreNative.Implementation.ModelContext;
using DALVINOR.Inbox.Mobile.Infrastructure.NetworkCheck;
#if ANDROID
using Android.Webkit;
#endif

using DALVINOR.Inbox.Mobile.UI.Pages.Applications;
using DALVINOR.Inbox.Mobile.Infrastructure.Constants;
using DALVINOR.Inbox.Mobile.Mapping.v2;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.CommonType;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Stores;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Constants;
using System.Reflection.Metadata.Ecma335;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.OfflineModels;
using Browser = Microsoft.Maui.ApplicationModel.Browser;
#if ANDROID
using Org.Apache.Http.Conn;
using Java.Util.Zip;
#endif
using DALVINOR.Inbox.Mobile.UI.Services.Papyrus;

#if ANDROID
using DALVINOR.Inbox.Mobile.Services;
#endif
#if IOS
using Foundation;
using DALVINOR.Inbox.Mobile.Services.Papyrus;
#endif

namespace DALVINOR.Inbox.Mobile.UI.ViewModels
{
    public partial class MainLayoutViewModel : ViewModelBase, IDisposable
    {
        #region Properties

        #region UI changeable properties

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        protected bool _allowedToShowDeviceSettings;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private bool _isStatusIncedentTimeVisibility;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private string _shevronRightIconSource;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _menuItemSelectedBackground;

        private static List<UserApplicationsDtoV2> _userApplications = new List<UserApplicationsDtoV2>();
       
        #region Colors
        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _menuItemTextColor;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _menuItemsTitleColor;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _browserSplashBackground;


        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _browserNavBarBackground;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _menuSectionBorderColor;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private Color _chevronsNavBarBackground;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private string _dalvinorLogoIconSource;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private string _dalvinorLogoIconSourceMAUI;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private string _dalvinorLogoSplashIconSourceMAUI;

        #endregion
        #region Heights
        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _navBarHeight;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _sideMenuIconSize;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _sideMenuItemFontSize;
        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _popupSwitchWidth;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _popupInfoTitleFontSize;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _offLineAlertTextFontSize;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _smallTextSize;

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private double _tinyTextSize;

        #endregion
        #endregion
        #region Side menu

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private ObservableCollection<ManageableAppItemData> _manageableAppItems = new ObservableCollection<ManageableAppItemData>();

        [ObservableProperty]
        [property: ExcludeFromCodeCoverage]
        private bool _isFlyoutPresented;

        #endregion
        #endregion



        [RelayCommand]
        [ExcludeFromCodeCoverage]
        private void OpenSideMenu()
        {
            UpdateWebPrefferedColorTheme();
            IsFlyoutPresented = true;
        }
    }
}
