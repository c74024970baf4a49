/*
 * Hosts the Blazor web view and keeps the platform status bar colour in step with the layout view
 * model. UpdateStatusBarMessage stores whether the website nav bar background applies and picks
 * the browser or external-links colour from that flag. StateHasChangedMessage picks the colour by
 * checking whether the current page name is a settings or wizard sub-page. Each resize applies the
 * stored flag again through the dispatcher.
 */
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.ExtensionMethods;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Components.WebView;

namespace DALVINOR.Inbox.Mobile.UI;

public partial class MainPage : ContentPage
{
  private readonly MainLayoutViewModel _mainLayoutViewModel;
  private readonly IStatusBarService _statusBarService;

  /// <summary>
  /// Compared exactly, and with case, against CurrentPageName; on a state change these pages get
  /// the external-links colour.
  /// </summary>
  private readonly List<string> _settingsAndWizardSubPages =
  [
    "Theme",
    "Text and icon sizes",
    "Sabre password",
    "Authentication settings",
    "Preferences",
    "Welcome",
    "Notification Settings"
  ];

  public MainPage(MainLayoutViewModel mainLayoutViewModel, IStatusBarService statusBarService)
  {
    InitializeComponent();
    _mainLayoutViewModel = mainLayoutViewModel;
    _statusBarService = statusBarService;
    BindingContext = _mainLayoutViewModel;
  }

  protected override void OnAppearing()
  {
    base.OnAppearing();
    // OnAppearing can run many times, and these checks keep each handler registered only once for
    // this page.
    if (!WeakReferenceMessenger.Default.IsRegistered<UpdateStatusBarMessage>(this))
    {
      WeakReferenceMessenger.Default.Register<UpdateStatusBarMessage>(this, (_, m) =>
      {
        UpdateStatusBarBackground(m.IsWebsiteNavBarBackground);
      });
    }

    if (!WeakReferenceMessenger.Default.IsRegistered<StateHasChangedMessage>(this))
    {
      WeakReferenceMessenger.Default.Register<StateHasChangedMessage>(this, (_, _) =>
      {
        SetStatusBarColor(IsAppFromSettingsOrWizardSubPages()
          ? _mainLayoutViewModel.ExternalLinksNavBarBackground
          : _mainLayoutViewModel.BrowserNavBarBackground);
      });
    }
  }

  private void UpdateStatusBarBackground(bool isWebsiteNavbarBackground)
  {
    _mainLayoutViewModel.IsWebsiteNavbarBackground = isWebsiteNavbarBackground;
    // For example, true gives BrowserNavBarBackground and false gives
    // ExternalLinksNavBarBackground.
    SetStatusBarColor(isWebsiteNavbarBackground
      ? _mainLayoutViewModel.BrowserNavBarBackground
      : _mainLayoutViewModel.ExternalLinksNavBarBackground);
  }

  private void SetStatusBarColor(Color color)
  {
    _statusBarService.SetStatusBarStyle(this, color);
  }

  private void UpdatePageTopMargin()
  {
    // Queued on the page's dispatcher. It reuses the last stored flag instead of waiting for a new
    // message.
    Dispatcher.Dispatch(() =>
    {
      UpdateStatusBarBackground(_mainLayoutViewModel.IsWebsiteNavbarBackground);
    });
  }

  protected override void OnSizeAllocated(double width, double height)
  {
    base.OnSizeAllocated(width, height);
    UpdatePageTopMargin();
  }

  private bool IsAppFromSettingsOrWizardSubPages()
  {
    return _settingsAndWizardSubPages.Contains(_mainLayoutViewModel.CurrentPageName);
  }

  private void Bwv_BlazorWebViewInitialized(object sender, BlazorWebViewInitializedEventArgs e)
  {
    // The extension method turns on pinch zoom for the platform web view that the event provides.
    e.WebView.EnablePinchZoom();
  }
}
