using DALVINOR.Inbox.Mobile.UI.Controls.CustomizedMauiControls;
using DALVINOR.Inbox.Mobile.UI.MauiServicesAndUtilitiesWrappers.Services;
#if ANDROID
using DALVINOR.Inbox.Mobile.UI.Platforms.Android.Handlers;
#endif
using DALVINOR.Inbox.Mobile.UI.PlatformSpecificServices;
using DALVINOR.Inbox.Mobile.UI.ViewModels;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using Mopups.Hosting;
using DALVINOR.Inbox.Mobile.UI.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus;
using IeuanWalker.Maui.Switch;

namespace DALVINOR.Inbox.Mobile.UI;

public static class MauiProgram
{
  public static MauiApp CreateMauiApp()
  {
    // Runs before the builder exists, so its setup is done before any service registration below.
    UserAppConfiguration.Initialize();

    var builder = MauiApp.CreateBuilder();

    builder
      .UseMauiApp<App>()
      .UseMauiCommunityToolkit()
      .ConfigureMopups()
      .UseSwitch()
      .ConfigureServices()
      .ConfigureViewModels()
      .ConfigurePapyrusApplication()
      .ConfigureFonts(fonts =>
      {
        // The second argument is the alias that styles and XAML use as FontFamily.
        fonts.AddFont("Poppins-Regular.ttf", "PoppinsRegular");
        fonts.AddFont("Poppins-SemiBold.ttf", "PoppinsSemiBold");
      })
      .ConfigureMauiHandlers(handlers =>
      {
#if ANDROID
        // These custom controls get their own platform behaviour only through these handler
        // mappings.
        handlers.AddHandler(typeof(CustomizedWebsitesWebView), typeof(WebsitesWebViewHandler));
        handlers.AddHandler(typeof(CustomizedExternalLinksWebView), typeof(ExternalLinksWebViewHandler));
        handlers.AddHandler(typeof(PinCodeEntry), typeof(PinCodeEntryHandler));
#endif
      });

    AppCenterConfig.Configure();
    return builder.Build();
  }
}
