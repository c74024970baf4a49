/*
 * Builds the single main page from the shared layout view model and keeps a shared lifecycle state
 * object told whether the window is in the foreground. The constructor subscribes to an
 * unsaved-settings message that opens a popup. CreateWindow wires the window events so that
 * stopping the window clears the foreground flag, broadcasts a notification-dialog message and
 * records the close time in preferences.
 */
using DALVINOR.Inbox.Mobile.Core.Interfaces;
using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Interfaces;
using DALVINOR.Inbox.Mobile.UI.Pages.Settings;
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices.PopupWrapper;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Mopups.Services;

namespace DALVINOR.Inbox.Mobile.UI;

public partial class App : Application
{
  private readonly IApplicationLifeCycleState _applicationLifeCycleState;
  private readonly IPreferencesService _preferencesService;

  /// <summary>
  ///   Initializes a new instance of the <see cref="App" /> class.
  /// </summary>
  public App(IApplicationLifeCycleState applicationLifeCycleState, MainLayoutViewModel mainLayoutViewModel,
    IPreferencesService preferencesService, IStatusBarService statusBarService, IPopupWrapper popupWrapper)
  {
    InitializeComponent();
    _applicationLifeCycleState = applicationLifeCycleState;
    _preferencesService = preferencesService;
    MainPage = new MainPage(mainLayoutViewModel, statusBarService);
    // This App is the recipient, and the popup is pushed each time the message arrives. The popup
    // gets the same view model instance that the main page uses.
    WeakReferenceMessenger.Default.Register<SettingsUnsavedChangesMessage>(this, async (_, _) =>
    {
      await MopupService.Instance.PushAsync(new SettingsUnsavedChangesPopupPage(popupWrapper, mainLayoutViewModel));
    });
  }

  protected override Window CreateWindow(IActivationState? activationState)
  {
    var window = base.CreateWindow(activationState);
    // A newly created window counts as foreground straight away, without waiting for a Resumed
    // event.
    _applicationLifeCycleState.IsApplicationInForeground = true;
    window.Resumed += (_, _) => { _applicationLifeCycleState.IsApplicationInForeground = true; };
    window.Stopped += (_, _) =>
    {
      _applicationLifeCycleState.IsApplicationInForeground = false;
      WeakReferenceMessenger.Default.Send(new DisplayDialogAboutNewImportantNotificationsMessage());
      // The value written under this key is DateTime.Now, which is local time rather than UTC.
      _preferencesService.SetToDefault("lastTimeApplicationWasClosed", DateTime.Now);
    };
    return window;
  }

  protected override void OnSleep()
  {
    base.OnSleep();
  }
}
