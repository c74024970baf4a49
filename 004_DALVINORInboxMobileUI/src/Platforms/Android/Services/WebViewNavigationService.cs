using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Core.Utilities;
using DALVINOR.Inbox.Mobile.UI.Constants;
using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;

namespace DALVINOR.Inbox.Mobile.UI.Platforms.Android.Services;

/// <summary>
/// Android back/forward handling for embedded websites. It reads the native history so that
/// authorization entries are skipped and a dead-end back press goes to the dashboard.
/// </summary>
public class WebViewNavigationService : IWebViewNavigationService
{
	private readonly MainLayoutViewModel _viewModel;

	public WebViewNavigationService(MainLayoutViewModel viewModel)
	{
		_viewModel = viewModel;
	}

	public async Task BtnBackClickHandlerAsync(CustomizedWebsitesWebView wvWebApp, Microsoft.Maui.Controls.ImageButton chevronLeft, Microsoft.Maui.Controls.ImageButton chevronRight)
	{
		if (wvWebApp == null)
		{
			return;
		}

		// Before the handler is attached this is null, so the history is skipped and only the
		// dashboard fallback at the end applies.
		global::Android.Webkit.WebView nativeWebView = wvWebApp.Handler?.PlatformView as global::Android.Webkit.WebView;

		global::Android.Webkit.WebBackForwardList copyList = nativeWebView?.CopyBackForwardList();

		var nativeHistoryItems = new List<global::Android.Webkit.WebHistoryItem>();

		if (copyList != null && copyList.CurrentIndex > 0)
		{
			// Takes the entries behind the current one, then reverses them to oldest first. For
			// example, current index 3 yields items 0, 1, 2.
			for (var i = copyList.CurrentIndex - 1; i >= 0; i--)
			{
				nativeHistoryItems.Add(copyList.GetItemAtIndex(i));
			}

			nativeHistoryItems.Reverse();
		}

		if (copyList != null && nativeHistoryItems.Any())
		{
			var quantityUniqueLinksInBackHistory = WebViewHelpers.CountUniqueLinkWithoutAuthorization(nativeHistoryItems
				.Select(x => x.Url)
				.ToList());

			// Back is refused when the current page is the earliest non-authorization entry. The
			// && keeps First from running when the count is zero.
			bool canGoBackInHistory = quantityUniqueLinksInBackHistory > 0 && copyList.CurrentItem?.Url != nativeHistoryItems
				.Where(x => !HttpUrlUtilities.IsAuthorizationUrl(x.Url))
				.First()
				.Url;

			// This is false only for an "imax" page reached directly from the redirect entry, and
			// that blocks going back.
			bool isForbiddenBackUrl = !copyList.CurrentItem.Url.Contains("imax") || !copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url.EndsWith("crewportal.example/redirect");
			bool isReserveSignInPage = WebViewHelpers.IsReserveSignInPage(_viewModel.CurrentPageName, nativeHistoryItems
				.Select(x => x.Url)
				.ToList());

			bool isNotAllowGoBack;

			// If any check fails, back is blocked.
			if (canGoBackInHistory && isForbiddenBackUrl && isReserveSignInPage == false)
			{
				isNotAllowGoBack = WebViewHelpers.IsNotAllowedGoBackInTripInfo(copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url, nativeHistoryItems
					.Select(x => x.Url)
					.ToList(), _viewModel, copyList.CurrentItem.Url);
			}
			else
			{
				isNotAllowGoBack = true;
			}

			// These two pages bypass the rules above. They go back only when the previous title is
			// known and is not the Sabre login page.
			if (_viewModel.CurrentPageName == "Sabre" || _viewModel.CurrentPageName == "The Line")
			{
				if (wvWebApp.CanGoBack && quantityUniqueLinksInBackHistory > 0)
				{
					if (nativeHistoryItems.LastOrDefault()?.Title != null && !nativeHistoryItems.LastOrDefault().Title.Contains("Sabre Login"))
					{
						wvWebApp.GoBack();
					}
				}

				_viewModel.UpdateNavigationIconColor(false, chevronLeft);

				return;
			}
			else if (isNotAllowGoBack)
			{
				// When back is blocked, the hardware back button leaves to the dashboard.
				if (_viewModel.IsAndroidBackButtonPressed)
				{
					HandleDashboardNavigation();
				}
			}
			else if (HttpUrlUtilities.IsPdfFileUrl(copyList.CurrentItem.Url) && !HttpUrlUtilities.IsAuthorizationUrl(copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url) ||
				(quantityUniqueLinksInBackHistory > 0 && !HttpUrlUtilities.IsAuthorizationUrl(copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url)))
			{
				// The previous entry is a normal page, so one step is enough. The flag stops
				// further automatic steps.
				_viewModel.IsWebViewKeepNavigatingBack = false;
				wvWebApp.GoBack();
				// Clearing the flag keeps the fallback below from also routing to the dashboard.
				_viewModel.IsAndroidBackButtonPressed = false;
			}
			else if (HttpUrlUtilities.IsPdfFileUrl(copyList.CurrentItem.Url) ||
				(quantityUniqueLinksInBackHistory > 0 && HttpUrlUtilities.IsAuthorizationUrl(copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url)))
			{
				// The previous entry is an authorization URL (or the current page is a PDF). The
				// flag asks the view to keep stepping back past it.
				_viewModel.IsWebViewKeepNavigatingBack = true;
				wvWebApp.GoBack();
				_viewModel.IsAndroidBackButtonPressed = false;
			}
		}

		// A back press that no branch consumed ends on the dashboard.
		if (_viewModel.IsAndroidBackButtonPressed)
		{
			HandleDashboardNavigation();
		}
	}

	private void HandleDashboardNavigation()
	{
		_viewModel.SetCurrentPageAndReturnPageNames();

		WeakReferenceMessenger.Default.Send(new Core.Messages.NavigationRouteMessage(new Core.Models.NavMenuItemDetails { Route = "/dashboard", Title = "Dashboard" }));
		_viewModel.IsAndroidBackButtonPressed = false;
	}

	/// <summary>
	/// Unlike the back handler, this assumes the handler and native view exist.
	/// </summary>
	public void BtnForwardClickHandler(CustomizedWebsitesWebView wvWebApp, Microsoft.Maui.Controls.ImageButton chevronLeft, Microsoft.Maui.Controls.ImageButton chevronRight)
	{
		if (!wvWebApp.CanGoForward)
		{
			return;
		}

		global::Android.Webkit.WebView nativeWebView = wvWebApp.Handler.PlatformView as global::Android.Webkit.WebView;

		global::Android.Webkit.WebBackForwardList copyList = nativeWebView.CopyBackForwardList();

		var historyItems = new List<global::Android.Webkit.WebHistoryItem>();

		if (copyList.CurrentIndex < copyList.Size - 1)
		{
			// The forward list includes the current entry. For example, index 2 of size 5 yields
			// items 2, 3, 4.
			for (var i = copyList.CurrentIndex; i < copyList.Size; i++)
			{
				historyItems.Add(copyList.GetItemAtIndex(i));
			}
		}

		if (_viewModel.CurrentPageName == "Sabre" || _viewModel.CurrentPageName == "The Line")
		{
			if (wvWebApp.CanGoForward)
			{
				wvWebApp.GoForward();
			}

			_viewModel.UpdateNavigationIconColor(false, chevronRight);
		}
		else if (historyItems.Any())
		{
			if (!HttpUrlUtilities.IsAuthorizationUrl(copyList.GetItemAtIndex(copyList.CurrentIndex + 1).Url))
			{
				_viewModel.IsWebViewKeepNavigatingForward = false;

				wvWebApp.GoForward();
			}
			else if (HttpUrlUtilities.IsAuthorizationUrl(copyList.GetItemAtIndex(copyList.CurrentIndex + 1).Url))
			{
				// An authorization entry ahead is stepped into only if a countable link lies
				// beyond it. The flag keeps navigation moving forward.
				if (WebViewHelpers.CountUniqueLinkWithoutAuthorization(historyItems
					.Select(x => x.Url)
					.ToList()) > 0)
				{
					_viewModel.IsWebViewKeepNavigatingForward = true;

					wvWebApp.GoForward();
				}
			}
		}
	}

	/// <summary>
	/// Later calls override earlier ones, so the order of the blocks sets which rule wins for each
	/// arrow.
	/// </summary>
	public void UpdateBackForwardArrowsColor(CustomizedWebsitesWebView wvWebApp, Microsoft.Maui.Controls.ImageButton chevronLeft, Microsoft.Maui.Controls.ImageButton chevronRight, Microsoft.Maui.Controls.ImageButton downloadButton)
	{
		global::Android.Webkit.WebView nativeWebView = wvWebApp.Handler.PlatformView as global::Android.Webkit.WebView;

		var copyList = nativeWebView.CopyBackForwardList();

		// With an empty history, the arrows are left as they were.
		if (copyList.Size == 0)
		{
			return;
		}

		var backHistoryItems = new List<global::Android.Webkit.WebHistoryItem>();

		if (copyList.CurrentIndex > 0)
		{
			for (var i = copyList.CurrentIndex - 1; i >= 0; i--)
			{
				backHistoryItems.Add(copyList.GetItemAtIndex(i));
			}
		}

		var forwardHistoryItems = new List<global::Android.Webkit.WebHistoryItem>();

		if (copyList.CurrentIndex < copyList.Size - 1)
		{
			for (var i = copyList.CurrentIndex; i < copyList.Size; i++)
			{
				forwardHistoryItems.Add(copyList.GetItemAtIndex(i));
			}
		}

		if (backHistoryItems.Any())
		{
			backHistoryItems.Reverse();

			var quantityUniqueLinksInBackHistory = WebViewHelpers.CountUniqueLinkWithoutAuthorization(backHistoryItems
				.Select(x => x.Url)
				.ToList());

			var isEnabledBackArrow = quantityUniqueLinksInBackHistory > 0 && copyList.CurrentItem.Url != backHistoryItems
				.Where(x => !HttpUrlUtilities.IsAuthorizationUrl(x.Url))
				.First()
				.Url && !WebViewHelpers.IsReserveSignInPage(_viewModel.CurrentPageName, backHistoryItems
				.Select(x => x.Url)
				.ToList());

			_viewModel.UpdateNavigationIconColor(isEnabledBackArrow, chevronLeft);

			var isLimitGoBackPageInTripInfo = WebViewHelpers.IsTripInfoBackNavigationProhibited(copyList.GetItemAtIndex(copyList.CurrentIndex - 1).Url, copyList.CurrentItem.Url);

			// On Trip Info, a prohibited previous page disables back unless the current page is a
			// PDF.
			if (backHistoryItems.Any() &&
				_viewModel.CurrentPageName == "Trip Info" &&
				isLimitGoBackPageInTripInfo && !HttpUrlUtilities.IsPdfFileUrl(copyList.CurrentItem.Url))
			{
				_viewModel.UpdateNavigationIconColor(false, chevronLeft);
			}
		}
		else
		{
			_viewModel.UpdateNavigationIconColor(false, chevronLeft);
		}

		if (forwardHistoryItems.Any())
		{
			var quantityUniqueLinksInForwardHistory = WebViewHelpers.CountUniqueLinkWithoutAuthorization(forwardHistoryItems
				.Select(x => x.Url)
				.ToList());

			bool isEnabledForwardArrow = quantityUniqueLinksInForwardHistory > 0;

			_viewModel.UpdateNavigationIconColor(isEnabledForwardArrow, chevronRight);
		}
		else
		{
			_viewModel.UpdateNavigationIconColor(false, chevronRight);
		}

		// The download button is shown for PDFs but never hidden here.
		if (HttpUrlUtilities.IsPdfFileUrl(copyList.CurrentItem?.Url))
		{
			downloadButton.IsVisible = true;
			_viewModel.UpdateNavigationIconColor(true, downloadButton);
		}

		// These pages overrule the arrow states set above, using CanGoBack and CanGoForward.
		if (_viewModel.CurrentPageName == "Sabre" || _viewModel.CurrentPageName == "The Line")
		{
			if (wvWebApp.CanGoBack && backHistoryItems.Any())
			{
				if (WebViewHelpers.CountUniqueLinkWithoutAuthorization(backHistoryItems
					.Select(x => x.Url)
					.ToList()) > 0)
				{
					if (backHistoryItems.LastOrDefault()?.Title != null && !backHistoryItems.LastOrDefault().Title.Contains("Sabre Login"))
					{
						_viewModel.UpdateNavigationIconColor(true, chevronLeft);
					}
					else
					{
						_viewModel.UpdateNavigationIconColor(false, chevronLeft);
					}
				}
				else
				{
					_viewModel.UpdateNavigationIconColor(false, chevronLeft);
				}
			}
			else
			{
				_viewModel.UpdateNavigationIconColor(false, chevronLeft);
			}

			if (wvWebApp.CanGoForward)
			{
				_viewModel.UpdateNavigationIconColor(true, chevronRight);
			}
			else
			{
				_viewModel.UpdateNavigationIconColor(false, chevronRight);
			}
		}
	}
}
