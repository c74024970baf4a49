/*
 * Shows an external website in a WebView under a custom nav bar that has a Done or Close label,
 * back and forward chevrons and a download button. Each time the page appears, it registers three
 * messenger handlers, loads the route URL and fills in nav bar defaults. Navigating intercepts
 * PDF, mailto, tel and map links. Navigated rewrites link targets, recolours the chevrons, injects
 * auto-login on login pages and steers FlightAware pages. Scroll messages collapse or restore the
 * nav bar, and OnDisappearing detaches the navigation events and the three per-appearance
 * registrations.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.Infrastructure;
using DALVINOR.Inbox.Mobile.Infrastructure.Authorization;
using DALVINOR.Inbox.Mobile.Infrastructure.InternetState;
using DALVINOR.Inbox.Mobile.Infrastructure.Logger;
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Utilities;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.MainPageNavigationWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Networking;

namespace DALVINOR.Inbox.Mobile.UI.Pages.WebsiteExternalLinks
{
	public partial class ExternalLinksPage : ContentPage
	{
		/// <summary>
		/// Loaded into the WebView, it also picks _currentApp and decides the survey-link layout of
		/// the nav bar.
		/// </summary>
		private readonly string _routeUrl;
		private readonly MainLayoutViewModel _viewModel;
		private readonly WebsiteExternalLinksViewModel _websiteExternalLinksViewModel;
		private readonly IPreferencesService _preferencesService;
		private readonly ILogger _logger;
		private readonly IStatusBarService _statusBarService;
		private readonly WebViewHelpers _webViewHelpers;
		/// <summary>
		/// On the first appearance the splash stays up until a load completes. On later appearances
		/// the WebView is shown at once and the navigation events are attached.
		/// </summary>
		private bool _isAlreadyInitialized;
		private readonly IInternetStateProvider _internetState;
		private readonly IMainPageNavigationWrapper _mainPageNavigationWrapper;
		private readonly ICookieManagerService _cookieManagerService;
		/// <summary>
		/// The app whose RedirectUrl equals the route URL, or null when none matches; it is passed
		/// to zoom handling after each load.
		/// </summary>
		private readonly UserApplicationsDtoV2 _currentApp;
		/// <summary>
		/// The last login URL seen, so the auto-login script runs once per distinct login URL.
		/// </summary>
		private string _previousUrl = string.Empty;
		/// <summary>
		/// Set once the map element has been clicked on a flight details page, so the click isn't
		/// repeated on later loads.
		/// </summary>
		private bool _flightAwareMapLoaded;
		private const string FLIGHT_AWARE_DETAILS_URL = "https://www.flightaware.com/live/flight/";
		/// <summary>
		/// Set after the first step back from a flight history page, so later history pages stay
		/// open.
		/// </summary>
		private bool _flightAwareMapLoadedRedirectedBackAfterFirstLoad;

		public ExternalLinksPage(string routeUrl, MainLayoutViewModel viewModel,
			IUserAccountService userAccountService, WebsiteExternalLinksViewModel websiteExternalLinksViewModel,
			IPreferencesService preferencesService, ILogger logger, IInternetStateProvider internetState,
			IMainPageNavigationWrapper mainPageNavigationWrapper, IStatusBarService statusBarService,
			ICookieManagerService cookieManagerService)
		{
			InitializeComponent();

			BindingContext = viewModel;
			_routeUrl = routeUrl;
			_viewModel = viewModel;
			_websiteExternalLinksViewModel = websiteExternalLinksViewModel;
			spSiteNameLabel.Text = HttpUrlUtilities.GetDomainNameFromUrl(routeUrl);
			_preferencesService = preferencesService;
			_webViewHelpers = new WebViewHelpers(userAccountService, viewModel, cookieManagerService, _preferencesService);
			_logger = logger;
			_internetState = internetState;
			_mainPageNavigationWrapper = mainPageNavigationWrapper;
			_statusBarService = statusBarService;
			_cookieManagerService = cookieManagerService;

			// Registered once for the page's lifetime and not unregistered in OnDisappearing, so
			// scroll handling keeps working across appearances.
			WeakReferenceMessenger.Default.Register<WebViewScrolledMessage>(this, HandleWebViewScrollChanges);
			_currentApp = MainLayoutViewModel.UserApplications.Where(x => x.RedirectUrl == _routeUrl).FirstOrDefault();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// WeakReferenceMessenger rejects a second registration of the same message type for
			// one recipient, so the unregistering in OnDisappearing is what lets these run again
			// on the next appearance.
			WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (r, m) =>
			{
				UpdatePageTopMargin();
			});

			WeakReferenceMessenger.Default.Register<BioSplashVisibilityMessage>(this, (_, m) =>
			{
				slSplash.IsVisible = !m.IsDataVisible;
			});

			WeakReferenceMessenger.Default.Register<MAUIPageBackButtonPressedMessage>(this, async (_, m) =>
			{
				await HandleBackButtonPressedAsync();
			});
			// Assigning the route URL on every appearance loads it again, so returning to the page
			// starts at the route URL.
			wvWebApp.Source = _routeUrl;

			SetNavBarBaseParameters();
			// Survey links get "Close", no chevrons and a site name spanning two columns; other
			// links get "Done", chevrons and one column.
			DoneText.Text = NotificationMessageBodyUtilities.IsNgSurveyLink(_routeUrl) ? "Close" : "Done";
			ChevronsLayout.IsVisible = !NotificationMessageBodyUtilities.IsNgSurveyLink(_routeUrl);
			Grid.SetColumnSpan(SiteName, NotificationMessageBodyUtilities.IsNgSurveyLink(_routeUrl) ? 2 : 1);
			if (_isAlreadyInitialized)
			{
				wvWebApp.IsVisible = true;
				slSplash.IsVisible = false;
				wvWebApp.Navigating += wvWebApp_Navigating;
				wvWebApp.Navigated += wvWebApp_Navigated;
			}
			else
			{
				_isAlreadyInitialized = true;
				wvWebApp.IsVisible = false;
				slSplash.IsVisible = true;
			}
		}

		/// <summary>
		/// Only values still at zero or null are replaced. For example, a NavBarHeight of 0 becomes
		/// 64, while 48 is kept.
		/// </summary>
		private void SetNavBarBaseParameters()
		{
			_viewModel.NavBarHeight = _viewModel.NavBarHeight == 0 ? 64 : _viewModel.NavBarHeight;
			_viewModel.SideMenuItemFontSize = _viewModel.SideMenuItemFontSize == 0 ? 16 : _viewModel.SideMenuItemFontSize;
			_viewModel.ExternalLinksNavBarBackground = _viewModel.ExternalLinksNavBarBackground == null ? Color.FromRgba("#FFFFFF") : _viewModel.ExternalLinksNavBarBackground;
			_viewModel.SideMenuIconSize = _viewModel.SideMenuIconSize == 0 ? 24 : _viewModel.SideMenuIconSize;
			_viewModel.MenuItemTextColor = _viewModel.MenuItemTextColor == null ? Color.FromRgba("#35454C") : _viewModel.MenuItemTextColor;
		}

		/// <summary>
		/// Runs after each page load. When offline it returns at once and leaves the splash and
		/// loader as they were.
		/// </summary>
		private async void wvWebApp_Navigated(object sender, WebNavigatedEventArgs e)
		{
			if (!_internetState.IsOnline)
			{
				return;
			}

			slSplash.IsVisible = false;
			wvWebApp.IsVisible = true;
			aiLoader.IsRunning = false;
			// Sets target to _self on every anchor present at load time, so links that would open
			// a new window load here, where Navigating can intercept them and back history
			// applies.
			await wvWebApp.EvaluateJavaScriptAsync(@"(function() {
						var links = document.getElementsByTagName('a');
						for (var i = 0; i < links.length; i++)
						{
							links[i].setAttribute('target', '_self');
						}})()");

			UpdateNavigationChevronsColor();

			// Auto-login is attempted only while the app user is logged in.
			if (_preferencesService.IsLoggedIn)
			{
				await PerformLoginIfLoginPageOpened(e?.Url);
			}

			WebViewHelpers.HandleZoomSettings(_currentApp, wvWebApp);
			if (e.Url.Contains(FLIGHT_AWARE_DETAILS_URL) && !_flightAwareMapLoaded)
			{
				ReloadFlightMapIfNeeded();
			}

			// Only the first flight history page reached is stepped back via the page's own
			// history.
			if(e.Url.Contains(FLIGHT_AWARE_DETAILS_URL) && e.Url.Contains("/history/") && !_flightAwareMapLoadedRedirectedBackAfterFirstLoad)
			{
				await wvWebApp.EvaluateJavaScriptAsync("history.back()");
				_flightAwareMapLoadedRedirectedBackAfterFirstLoad = true;
			}
		}

		/// <summary>
		/// The click is queued to a later main-thread turn rather than run inline in Navigated; the
		/// flag and visibility change only after the script call returns.
		/// </summary>
		private void ReloadFlightMapIfNeeded()
		{
			Task.Run(() =>
			{
				MainThread.BeginInvokeOnMainThread(async () =>
				{
					await wvWebApp.EvaluateJavaScriptAsync("document.getElementById('flightPageTourStep4').click();");
					_flightAwareMapLoaded = true;
					slSplash.IsVisible = false;
					wvWebApp.IsVisible = true;
					aiLoader.IsRunning = false;
				});
			});
		}

		/// <summary>
		/// Checks run in order and the first match wins. Each PreventNavigation comes before any
		/// await, because Cancel has to be set while the event is still being raised.
		/// </summary>
		private async void wvWebApp_Navigating(object sender, WebNavigatingEventArgs e)
		{
			if (!_internetState.IsOnline)
			{
				return;
			}

			if (e.Url.ToLowerInvariant().Contains("https://maps.app.goo.gl"))
			{
				PreventNavigation(e);
				await Launcher.OpenAsync(new Uri(e.Url));
				return;
			}

			// This login URL is blocked without opening anything else.
			if (e.Url.Contains("https://docs-portal.example/login.aspx"))
			{
				PreventNavigation(e);
				return;
			}

			// The download button is hidden for every navigation and shown again only by the PDF
			// branch.
			DownloadButtonImage.IsVisible = false;
			// PDF navigation isn't cancelled; the WebView is pointed at a generated viewer URL
			// once one is returned.
			if (HttpUrlUtilities.IsPdfFileUrl(e.Url))
			{
				await HandlePdfOpeningAsync(e.Url);
			}
			else if (e.Url.ToLowerInvariant().Contains("mailto:"))
			{
				PreventNavigation(e);
				await Launcher.OpenAsync(new Uri(e.Url.ToLower()));
			}
			else if (e.Url.ToLowerInvariant().Contains("tel:"))
			{
				PreventNavigation(e);
				// When no number is extracted nothing is dialled, but the navigation stays
				// cancelled.
				string phoneNumber = HttpUrlUtilities.GetPhoneNumberFromUrl(e.Url);
				if (!string.IsNullOrEmpty(phoneNumber))
				{
					OnPhoneClick(phoneNumber);
				}
			}
		}

		/// <summary>
		/// The download button is shown even when the viewer URL comes back empty, and an empty URL
		/// leaves the WebView source unchanged.
		/// </summary>
		private async Task HandlePdfOpeningAsync(string pdfUrl)
		{
			aiLoader.IsRunning = true;
			string url = await _websiteExternalLinksViewModel.GeneratePdfViewerUrlAsync(pdfUrl);
			DownloadButtonImage.IsVisible = true;
			aiLoader.IsRunning = false;

			if (!string.IsNullOrEmpty(url))
			{
				wvWebApp.Source = new UrlWebViewSource
				{
					Url = url
				};
			}
		}

		/// <summary>
		/// Does nothing on devices without a phone dialer.
		/// </summary>
		public void OnPhoneClick(string phoneNumber)
		{
			if (PhoneDialer.IsSupported)
			{
				PhoneDialer.Open(phoneNumber);
			}
		}

		/// <summary>
		/// Also stops the loader, since a cancelled navigation produces no Navigated event to stop
		/// it.
		/// </summary>
		private void PreventNavigation(WebNavigatingEventArgs e)
		{
			aiLoader.IsRunning = false;
			e.Cancel = true;
		}

		private async void CloseTappedAsync(object sender, TappedEventArgs e)
		{
			await SystemUtilities.AnimateAsync(DoneText);
			await ClosePageAsync();
		}

		/// <summary>
		/// Behaviors are cleared in every case, but the page closes and the status bar and closed
		/// messages are sent only when the navigation stack holds modal pages.
		/// </summary>
		private async Task ClosePageAsync()
		{
			ChevronLeft.Behaviors.Clear();
			ChevronRight.Behaviors.Clear();
			DownloadButtonImage.Behaviors.Clear();

			if (_mainPageNavigationWrapper.NavigationStackHasModalPages())
			{
				await _mainPageNavigationWrapper.ClosePageAsync(true);
				_viewModel.IsWebsiteNavbarBackground = true;
				WeakReferenceMessenger.Default.Send(new UpdateStatusBarMessage(true));
				WeakReferenceMessenger.Default.Send(new ExternalLinksPageClosedMessage());
			}
		}

		/// <summary>
		/// Handles messages sent from the MAUI WebView component indicating that the user has scrolled down or up. This method is
		/// called when a message is received and processes the logic to determine if the user has scrolled to the top or
		/// beyond a certain threshold.
		/// </summary>
		private void HandleWebViewScrollChanges(object sender, WebViewScrolledMessage message)
		{
			// Short scrolls are ignored unless they reach the top of the page.
			if (message.IsShortScroll && !message.IsScrolledToTopOfPage)
			{
				return;
			}

			// Scrolling down away from the top, e.g. OldScrollY 100 to ScrollY 250, collapses the
			// bar to 28 and hides Done and the chevrons. Scrolling up or reaching the top restores
			// NavBarHeight.
			if (message.OldScrollY < message.ScrollY && !message.IsScrolledToTopOfPage)
			{
				DoneText.IsVisible = false;
				ChevronsLayout.IsVisible = false;
				grNavBar.HeightRequest = 28;
				SiteName.VerticalOptions = LayoutOptions.Start;
				return;
			}

			DoneText.IsVisible = true;
			ChevronsLayout.IsVisible = !NotificationMessageBodyUtilities.IsNgSurveyLink(_routeUrl);
			grNavBar.HeightRequest = _viewModel.NavBarHeight;
			SiteName.VerticalOptions = LayoutOptions.Center;
		}

		private void MoveForwardClicked(object sender, EventArgs e)
		{
			if (wvWebApp.CanGoForward)
			{
				wvWebApp.GoForward();
			}
		}

		private void MoveBackClicked(object sender, EventArgs e)
		{
			if (wvWebApp.CanGoBack)
			{
				wvWebApp.GoBack();
			}
		}

		/// <summary>
		/// Old behaviors are cleared before the view model sets the icon colours again. The left
		/// chevron follows back history, the right one forward history, and the download icon is
		/// always passed true.
		/// </summary>
		private void UpdateNavigationChevronsColor()
		{
			ChevronLeft.Behaviors.Clear();
			ChevronRight.Behaviors.Clear();
			DownloadButtonImage.Behaviors.Clear();

			_viewModel.UpdateNavigationIconColor(wvWebApp.CanGoBack, ChevronLeft);
			_viewModel.UpdateNavigationIconColor(wvWebApp.CanGoForward, ChevronRight);
			_viewModel.UpdateNavigationIconColor(true, DownloadButtonImage);
		}

		/// <summary>
		/// CheckIfLoginPageURL also shows the splash. On the script path it stays up until a later
		/// load hides it, and on a repeated URL it is hidden here.
		/// </summary>
		private async Task PerformLoginIfLoginPageOpened(string url)
		{
			// If current url is a login page and is not the same as the last one loaded, load js function content
			if (!string.IsNullOrEmpty(url) && CheckIfLoginPageURL(url))
			{
				// Auto-login is injected only when the login URL differs from the last one seen.
				// Reloading the same login page does not re-run the script; the page is shown
				// instead so the user can sign in manually.
				if (url != _previousUrl)
				{
					string jsContent = WebViewHelpers.CreateDalvinorLoginJavaScriptAsync(url);
					await wvWebApp.EvaluateJavaScriptAsync(jsContent);
				}
				else
				{
					wvWebApp.IsVisible = true;
					slSplash.IsVisible = false;
				}
				// Recorded in both branches, so the next load of the same login URL skips the
				// script.
				_previousUrl = url;
			}
		}

		/// <summary>
		/// Has a side effect: on a login page it hides the WebView and shows the splash before
		/// returning true.
		/// </summary>
		private bool CheckIfLoginPageURL(string url)
		{
			bool isLoginPage = WebViewHelpers.IsURLLoginPage(url);
			if (isLoginPage)
			{
				wvWebApp.IsVisible = false;
				slSplash.IsVisible = true;
			}
			return isLoginPage;
		}

		/// <summary>
		/// Pairs with the subscriptions made in OnAppearing, so a hidden page neither intercepts
		/// navigation nor reacts to these three messages.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			wvWebApp.Navigating -= wvWebApp_Navigating;
			wvWebApp.Navigated -= wvWebApp_Navigated;
			WeakReferenceMessenger.Default.Unregister<BioSplashVisibilityMessage>(this);
			WeakReferenceMessenger.Default.Unregister<MAUIPageBackButtonPressedMessage>(this);
			WeakReferenceMessenger.Default.Unregister<StateHasChangedMessage>(this);
		}

		/// <summary>
		/// A dismissed popup yields null and only a true result downloads. Exceptions are logged
		/// because an async void handler can't pass them to a caller.
		/// </summary>
		private async void DownloadClicked(object sender, EventArgs e)
		{
			try
			{
				var popupResult = await this.ShowPopupAsync(new DownloadConfirmationPopup(_viewModel));
				if (popupResult is not null && (bool)popupResult)
				{
					await _websiteExternalLinksViewModel.DownloadCurrentlyOpenedPdfFileAsync();
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, "Error on download tapped.", nameof(DownloadClicked));
			}
		}

		/// <summary>
		/// The hardware back button walks the WebView history first and closes the page only when
		/// there is none.
		/// </summary>
		private async Task HandleBackButtonPressedAsync()
		{
			if (wvWebApp.CanGoBack)
			{
				wvWebApp.GoBack();
			}
			else
			{
				await ClosePageAsync();
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			UpdatePageTopMargin();
		}

		/// <summary>
		/// Styles the status bar to match the nav bar background, both on size changes and on
		/// StateHasChangedMessage.
		/// </summary>
		private void UpdatePageTopMargin()
		{
			_statusBarService.SetStatusBarStyle(this, _viewModel.ExternalLinksNavBarBackground);
		}
	}
}
