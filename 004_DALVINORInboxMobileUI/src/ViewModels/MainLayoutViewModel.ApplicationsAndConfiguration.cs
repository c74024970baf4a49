/*
 * Builds the side navigation menu from the user's applications and applies the user's
 * configuration (theme, font size, colours) to the layout's bindable properties.
 * SubscribeToMessages links it to messenger events. A configuration update is reapplied once
 * application groups exist, a switch from offline to online triggers a resync and
 * reinitialisation, and a refresh request pulls the remote configuration.
 * SetApplicationConfiguration then runs theme, applications, personal icons, sidebar selection and
 * observable properties in that order, and broadcasts StateHasChangedMessage. The menu is built
 * from the shared _userApplications list, overridden by _userApplicationsOrders, and written into
 * AllSortedNavMenuItems.
 */
using DALVINOR.Inbox.Mobile.Core;
using DALVINOR.Inbox.Mobile.Core.Enums;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Models;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.AppInsightsSettings;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync;
using DALVINOR.Inbox.Mobile.Infrastructure.OfflineDataSync.Models;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks.Models;
using DALVINOR.Inbox.Mobile.UI.Services.StatusIndicator;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Graphics;

namespace DALVINOR.Inbox.Mobile.UI.ViewModels;

public partial class MainLayoutViewModel : ViewModelBase, IDisposable
{
	/// <summary>
	/// Matches by name, ignoring case under the current culture, and searches the userApplications
	/// argument rather than the _userApplications field that SetUserApplicationsIfNeed fills. When
	/// nothing matches or any step throws, it returns a built-in Trip Info entry (order 3, group
	/// 1), so this method never returns null despite its nullable type.
	/// </summary>
	private async Task<UserApplicationsDtoV2?> GetTripInfoObjectDetailsAsync(List<UserApplicationsDtoV2> userApplications)
	{
		try
		{
			await SetUserApplicationsIfNeed();
			var tripInfoApplication = userApplications.FirstOrDefault(a => string.Equals(a.Name, "Trip Info", StringComparison.CurrentCultureIgnoreCase));

			return tripInfoApplication ?? new UserApplicationsDtoV2
			{
				Name = "Trip Info",
				RedirectUrl = ApplicationRoutes.MY_TRIP_INFO,
				DefaultOrder = 3,
				DefaultGroupId = 1
			};
		}
		catch (Exception ex)
		{
			AppLogger.LogError(ex, "Error retrieving Trip Info object details.", nameof(GetTripInfoObjectDetailsAsync));
			return new UserApplicationsDtoV2
			{
				Name = "Trip Info",
				RedirectUrl = ApplicationRoutes.MY_TRIP_INFO,
				DefaultOrder = 3,
				DefaultGroupId = 1
			};
		}
	}

	/// <summary>
	/// Kept entries survive later calls because the list is only filled while empty. If the fetch
	/// returns nothing, the next call fetches again.
	/// </summary>
	private async Task SetUserApplicationsIfNeed()
	{
		//We use static list of user apps when we navigate on the inbox view from anothe page,
		//because in that case there is not need to reinitialize the side bar (applications)
		if (_userApplications == null)
		{
			_userApplications = [];
		}

		if (!_userApplications.Any())
		{
			_userApplications.AddRange(await GetUserApplicationsAsync(_applicationGroups));
		}
	}

	/// <summary>
	/// Exact, case-sensitive comparison, so a page named "inbox" does not count.
	/// </summary>
	public bool IsInboxOpened => CurrentPageName == "Inbox";

	/// <summary>
	/// Each registration is guarded because WeakReferenceMessenger throws when the same message
	/// type is registered twice for one recipient, which lets this method be called repeatedly.
	/// </summary>
	private void SubscribeToMessages()
	{

		if (!WeakReferenceMessenger.Default.IsRegistered<UserConfigurationUpdatedMessage>(this))
		{
			WeakReferenceMessenger.Default.Register<UserConfigurationUpdatedMessage>(this, (r, m) =>
			{
				// Configuration updates that arrive before the application groups are loaded are
				// dropped, not queued.
				if (_applicationGroups != null && _applicationGroups.Any())
				{
					SetApplicationConfiguration(m.Configuration);
				}
			});
		}

		if (!WeakReferenceMessenger.Default.IsRegistered<InternetConnectivityChangedMessage>(this))
		{
			WeakReferenceMessenger.Default.Register<InternetConnectivityChangedMessage>(this, async (r, m) =>
			{
				// True only for an offline-to-online transition: stored false and message true
				// gives true, while true followed by true gives false and only updates the flag.
				var isReconnected = !IsInternetAvailable && m.IsInternetAvailable;

				IsInternetAvailable = m.IsInternetAvailable;

				if (isReconnected)
				{
					IsInternetAvailable = m.IsInternetAvailable;

					try
					{
						// Runs off the calling thread. The app insights settings and the table
						// push run one after the other first, then InitializeAsync and incident
						// initialisation run concurrently. Any exception, including the first one
						// Task.WhenAll surfaces, is logged and not rethrown.
						await Task.Run(async () =>
						{
							await _appInsightsSettingsService.SetToPreferencesAppInsightsSettingsAsync();
							await _dataSyncClient.PushAllTablesForCurrentUserAsync();

							var tasks = new List<Task>
							{
								InitializeAsync(),
								_statusIndicatorServive.InitializeIncidentsAsync(),
							};

							await Task.WhenAll(tasks);
						});
					}
					catch (Exception ex)
					{
						AppLogger.LogError(ex, "Error syncing data after reconnection.", nameof(SubscribeToMessages));
					}
				}
			});
		}

		if (!WeakReferenceMessenger.Default.IsRegistered<RefreshConfigurationMessage>(this))
		{
			WeakReferenceMessenger.Default.Register<RefreshConfigurationMessage>(this, HandleRefreshConfigurationMessage);
		}
	}

	/// <summary>
	/// Must be async void to match the messenger's void handler signature. RefreshConfiguration
	/// catches its own exceptions, so none escape through the void method.
	/// </summary>
	private async void HandleRefreshConfigurationMessage(object recipient, RefreshConfigurationMessage message)
	{
		await RefreshConfiguration();
	}

	public async Task RefreshConfiguration()
	{
		try
		{
			await _userConfigurationService.PullConfigurationFromRemoteAsync();
		}
		catch (Exception ex)
		{
			AppLogger.LogError(ex, "Error refreshing configuration.", nameof(RefreshConfiguration));
		}
	}

	/// <summary>
	/// SetActiveTheme goes first because it passes the configuration to
	/// UserApplicationConfiguration.UpdateThemeProperties before the later steps read
	/// UserApplicationConfiguration.IsDark. Any exception stops the remaining steps and is only
	/// logged.
	/// </summary>
	private void SetApplicationConfiguration(UserConfiguration userConfiguration)
	{
		try
		{
			SetActiveTheme(userConfiguration);
			// The menu rebuild inside is queued to the main thread and not awaited, so it may
			// finish after the steps below. It reselects the sidebar item and sends its own
			// StateHasChangedMessage, and exceptions inside it are not caught by this try block.
			SetApplications();
			UpdatePersonalItemIconForCurrentTheme();
			SelectMenuItemForSidebarInWebView(CurrentPageName);
			UpdateObservableProperties(userConfiguration);
			WeakReferenceMessenger.Default.Send(new StateHasChangedMessage());
		}
		catch (Exception e)
		{
			AppLogger.LogError(e, "Error setting configuration.", nameof(SetApplicationConfiguration));
		}
	}

	private void SetActiveTheme(UserConfiguration userConfiguration)
	{
		UserApplicationConfiguration.UpdateThemeProperties(userConfiguration);
		ActiveTheme = _applicationThemeManager.GetThemeFromConfiguration(userConfiguration);
	}

	/// <summary>
	/// With auto theme off, the current app theme is left as it is.
	/// </summary>
	public void UpdateAppThemeToDeviceThemeIfNeeded()
	{
		if (UserApplicationConfiguration.IsAutoThemeEnabled)
		{
			_applicationThemeManager.SetAppThemeToDeviceTheme();
		}
	}

	/// <summary>
	/// Personal group items are built on the calling thread; everything after that runs in the
	/// main-thread callback.
	/// </summary>
	private void SetApplications()
	{
		SetPersonalGroupItems();
		AppLogger.LogInformation("SetPersonalGroupItems completed", nameof(SetApplications));

		// Must be set to MainThread, because using it later (ChangeParentGroupFromRemoteConfig) in main thread may throw error: System.ArgumentOutOfRangeException: 'Must be non-negative and less than the size of the collection. (Parameter 'index')'
		// The menus that the side menu renders are rebuilt there too, each from the ones before it.
		_device.RunOnMainThreadAsync(() =>
		{
			SetAllSortedNavMenuItems();
			AppLogger.LogInformation("SetAllSortedNavMenuItems completed", nameof(SetApplications));

			SetSidebarGroupNamesForWebsiteAndExternalLinks(); ///Setting Name and Icon for this two groups
			AppLogger.LogInformation("SetSidebarGroupNamesForWebsiteAndExternalLinks completed", nameof(SetApplications));

			SetManageableAppsMenu();
			AppLogger.LogInformation("SetManageableAppsMenu completed", nameof(SetApplications));

			UpdateDashboardAndAppsGroupItems();
			AppLogger.LogInformation("UpdateDashboardAndAppsGroupItems completed", nameof(SetApplications));

			SetSidebarInWebViewAndNonSpecificAppGroupsInBlazorSidebar();
			AppLogger.LogInformation("SetSidebarInWebViewAndNonSpecificAppGroupsInBlazorSidebar completed", nameof(SetApplications));
			SelectMenuItemForSidebarInWebView(CurrentPageName);
			WeakReferenceMessenger.Default.Send(new StateHasChangedMessage());
		});
	}

	/// <summary>
	/// Picks a light or dark icon path for the six known titles; other titles keep their
	/// IconSource. Every item then gets IconMAUISource as the bare file name, e.g.
	/// "/images/mainnavmenu/logout_dark.svg" becomes "logout_dark".
	/// </summary>
	private void UpdatePersonalItemIconForCurrentTheme()
	{
		foreach (NavMenuItemData item in PersonalGroupItems)
		{
			if (item.Title == "Profile")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/profile_icon_dark.svg" : "/images/mainnavmenu/profile_icon.svg";

			if (item.Title == "FAQ")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/help_icon_dark.svg" : "/images/mainnavmenu/help.svg";

			if (item.Title == "Feedback")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/feedback_icon_dark.svg" : "/images/mainnavmenu/feedback_icon.svg";

			if (item.Title == "Privacy policy")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/privacy_tip_dark.svg" : "/images/mainnavmenu/privacy_tip.svg";

			if (item.Title == "Log Out")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/logout_dark.svg" : "/images/mainnavmenu/logout.svg";

			if (item.Title == "About App")
				item.IconSource = UserApplicationConfiguration.IsDark ? "/images/mainnavmenu/data_info_alert_dark.svg" : "/images/mainnavmenu/data_info_alert.svg";

			item.IconMAUISource = Path.GetFileNameWithoutExtension(item.IconSource);
		}
	}

	private void SetAllSortedNavMenuItems()
	{
		// An early return leaves the previous AllSortedNavMenuItems untouched. Once cleared, an
		// exception below leaves the list empty or partly filled.
		if (_userApplications == null || !_userApplications.Any())
		{
			AppLogger.LogInformation("No navigation menu items to set", nameof(SetAllSortedNavMenuItems));
			return;
		}

		AllSortedNavMenuItems.Clear();

		try
		{
			// Every item starts visible, in its default group and order, with its current group
			// equal to its default group and an icon chosen by the current theme.
			var rawNavMenuItems = _userApplications.Select(app => new NavMenuItemData
			{
				ApplicationId = ParseStringToNumberUtilities.GetIntFromString(app.Id), 
				Title = app.Name, 
				Route = app.RedirectUrl, 
				IsHidden = false, 
				IsIconVisible = false,
				IsInBetaTesting = app.IsInBetaTesting, 
				IconSource = UserApplicationConfiguration.IsDark ? app.DarkModeIconUrl : app.LightModeIconUrl, 
				Order = app.DefaultOrder, 
				ItemType = SideMenuItemType.MenuItem,
				ItemDefaultGroup = app.DefaultGroupId, 
				ItemCurrentGroup = app.DefaultGroupId
			}).ToList();

			// Applies each stored per-user override in sequence: visibility, custom order and
			// custom group, then moves the item within the flat list.
			if (_userApplicationsOrders != null && _userApplicationsOrders.Count > 0)
			{
				foreach (var appToReplaceWith in _userApplicationsOrders)
				{
					var itemToMove = rawNavMenuItems.FirstOrDefault(s => s.ApplicationId == appToReplaceWith.ApplicationId);
					if (itemToMove != null)
					{
						itemToMove.IsHidden = appToReplaceWith.IsHidden;
						itemToMove.Order = appToReplaceWith.CustomApplicationOrder;
						itemToMove.ItemCurrentGroup = appToReplaceWith.CustomApplicationGroupId;

						//List must be ordered by custom order - additional ordering by custom order
						//Search app from the new list with a new index, where you want to add a new app 
						var itemAfterWhereToMove = rawNavMenuItems.FirstOrDefault(s => s.Order == itemToMove.Order);
						var indexOfItem = rawNavMenuItems.IndexOf(itemAfterWhereToMove);

						var indexOfMovedItem = rawNavMenuItems.IndexOf(itemToMove);

						//We can't move until the app position hasn't been fixed, because there is no value for insert
						if (indexOfItem >= 0 && indexOfItem < rawNavMenuItems.Count)
						{
							//If the movement is to the right, the position indices are fixed, 
							//because delete the moving application will move the applications on on index left
							if (indexOfMovedItem + 1 < indexOfItem)
							{
								// Removing the moved item first shifts every later item one slot
								// left, so a target more than one slot to the right is pulled back
								// by one.
								indexOfItem -= 1;
							}

							//Delete the App from the new position
							rawNavMenuItems.Remove(itemToMove);
							//And add it into existed correct list index (indexOfItemMoveToAfter)
							rawNavMenuItems.Insert(indexOfItem, itemToMove);
						}
					}

					//After movements restore application order in groups because applications movements may destroy order between elements
					//we fist look for the custom orders and the move the apps if needed
					//but new list not have that items order positions to insert
					//so in that case the last element become the first
					//that why ordering by custom order MUST be here FIRST
					//after movements we just return the app to its place
					RestoreApplicationsOrderAfterItemMovements(rawNavMenuItems, appToReplaceWith);
				}
			}

			//Update applications order from Path or other and assign it into new postitions
			//This is the final ordering move method
			rawNavMenuItems
				.GroupBy(g => g.ItemCurrentGroup)
				.Select(s => s.OrderBy(o => o.Order))
				.SelectMany(sm => sm)
				.ToList()
				.ForEach(AllSortedNavMenuItems.Add);

		}
		catch (Exception ex)
		{
			AppLogger.LogError(ex, "Error while setting list of NavMenuItem.", nameof(SetAllSortedNavMenuItems));
		}
	}

	/// <summary>
	/// Renumbers only the override's target group as 1..n by current Order. OrderBy is stable, so
	/// tied items keep list order: in the A,D,B,C example, D(2) stays ahead of B(2), and the group
	/// becomes A1,D2,B3,C4.
	/// </summary>
	private static void RestoreApplicationsOrderAfterItemMovements(
		List<NavMenuItemData> navMenuItemsInDefaultState, 
		DataSyncUserApplicationsOrderDto appToReplaceWith)
	{
		var rawNavMenuItemsByGroup = navMenuItemsInDefaultState
			.Where(s => s.ItemCurrentGroup == appToReplaceWith.CustomApplicationGroupId)
			.OrderBy(o => o.Order)
			.ToList();

		for (int i = 0; i < rawNavMenuItemsByGroup.Count; i++)
		{
			rawNavMenuItemsByGroup[i].Order = i + 1;
		}
	}

	/// <summary>
	/// A null configuration changes nothing. An exception partway through keeps the properties
	/// already set, logs a warning and skips the rest, including the change notifications.
	/// </summary>
	public void UpdateObservableProperties(UserConfiguration userConfiguration)
	{
		try
		{
			if (userConfiguration != null)
			{
				// Colours come from application resources. The as-cast yields null when a resource
				// is not a Color or Application.Current is null.
				BrowserNavBarBackground = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["BoldDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["Bold"] as Color;
				ExternalLinksNavBarBackground = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["BoldDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["Primary"] as Color;
				BrowserSplashBackground = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["TertiaryDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["Primary"] as Color;
				ChevronsNavBarBackground = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["BoldDark50"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["Primary50"] as Color;
				DalvinorLogoIconSource = userConfiguration.IsDark ? "/images/mainnavmenu/dalvinor_logo_dark.svg" : "/images/mainnavmenu/dalvinor_logo.svg";
				MenuItemSelectedBackground = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["BoldDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["LightGrey"] as Color;
				MenuItemTextColor = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["TextMenuItemDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["TextSecondary"] as Color;
				MenuItemsTitleColor = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["TextMenuTitleDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["TextTertiary"] as Color;
				MenuSectionBorderColor = userConfiguration.IsDark ? Microsoft.Maui.Controls.Application.Current?.Resources["BorderStrokeOutlineDark"] as Color : Microsoft.Maui.Controls.Application.Current?.Resources["BorderStrokeOutline"] as Color;
				ShevronRightIconSource = userConfiguration.IsDark ? "shevron_right_dark" : "shevron_right";
				// The font-size choices map each size to a value, with anything other than Large
				// or Small treated as the middle size. For example, Small gives icon 22, item font
				// 14, offline alert 12, small text 10, tiny text 8, popup title 16 and switch
				// width 42.
				SideMenuIconSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 26 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 22 : 24;
				SideMenuItemFontSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 18 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 14 : 16;
				OffLineAlertTextFontSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 16 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 12 : 14;
				SmallTextSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 14 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 10 : 12;
				TinyTextSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 12 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 8 : 10;
				PopupInfoTitleFontSize = userConfiguration.FontSize == ApplicationFontSizes.Large ? 20 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 16 : 18;
				PopupSwitchWidth = userConfiguration.FontSize == ApplicationFontSizes.Large ? 46 : userConfiguration.FontSize == ApplicationFontSizes.Small ? 38 : 42;
				DalvinorLogoIconSourceMAUI = userConfiguration.IsDark ? "dalvinor_logo_dark" : "dalvinor_logo";
				DalvinorLogoSplashIconSourceMAUI = userConfiguration.IsDark ? "dalvinor_logo_splash_dark" : "dalvinor_logo_splash";

				// Looks up the application whose name exactly equals the current page name, using
				// the UserApplications property rather than the field.
				var currentPageApplication = UserApplications.Where(x => x.Name == CurrentPageName).FirstOrDefault();

				// A current application with HasFixedSizeNavBar pins the height to 64 whatever the
				// font size. Otherwise the height follows GetNavBarHeight.
				NavBarHeight = currentPageApplication != null ? currentPageApplication.HasFixedSizeNavBar ? 64 : GetNavBarHeight(userConfiguration) : GetNavBarHeight(userConfiguration);

				// These properties are computed from the theme rather than assigned here, so
				// bindings are told to re-read them explicitly.
				OnPropertyChanged(nameof(ManagebleItemBackground));
				OnPropertyChanged(nameof(ChevronLeftIconSource));
				OnPropertyChanged(nameof(MenuItemSelectedBorderColor));
				OnPropertyChanged(nameof(IconCssStyle));
				OnPropertyChanged(nameof(SettingsSubScreensTitleCssColor));
				OnPropertyChanged(nameof(MenuItemBadgeIcon));
				OnPropertyChanged(nameof(MAUIMenuItemBadgeIcon));
				OnPropertyChanged(nameof(AppAltIcon));
			}
		}
		catch (Exception)
		{
			AppLogger.LogWarning("Android vitals bad behavior threshold", nameof(UpdateObservableProperties));
			return;
		}
	}

	/// <summary>
	/// Large gives 72, Small gives 52, and any other value gives 64.
	/// </summary>
	public double GetNavBarHeight(UserConfiguration userConfiguration)
	{
		if (userConfiguration.FontSize == ApplicationFontSizes.Large)
			return 72;
		else if (userConfiguration.FontSize == ApplicationFontSizes.Small)
			return 52;
		else
			return 64;
	}
}
