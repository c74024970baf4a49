using DALVINOR.Inbox.Mobile.Core.Messages;
using DALVINOR.Inbox.Mobile.Papyrus.Controls;
using DALVINOR.Inbox.Mobile.Papyrus.Helpers;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories;
using DALVINOR.Inbox.Mobile.Papyrus.Repositories.Database;
using DALVINOR.Inbox.Mobile.Papyrus.Services;
using DALVINOR.Inbox.Mobile.Papyrus.Services.ParseContent;
using DALVINOR.Inbox.Mobile.Papyrus.Services.Queue;
using DALVINOR.Inbox.Mobile.Papyrus.ViewModels;
using DALVINOR.Inbox.Mobile.Papyrus.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;

namespace DALVINOR.Inbox.Mobile.Papyrus;

public static class MauiProgramExtentions
{
    public static MauiAppBuilder ConfigurePapyrusApplication(this MauiAppBuilder mauiAppBuilder)
    {
        // Settings load before services are registered, so anything reading UserConfig.Default
        // during startup sees the loaded values.
        UserConfig.Initialize();
        RegisterPapyrusServices(mauiAppBuilder.Services);

        // Customize Label Ellipsize to end
        LabelHandler.Mapper.AppendToMapping("CustomLabelHandler", (handler, view) =>
        {
            // The mapping is appended to the shared label mapper, so the check keeps the
            // end-ellipsis limited to views that really are Label.
            if (view is not Label) return;
            // Android-only call; long label text is cut at the end with an ellipsis instead of
            // wrapping or clipping.
            ((Android.Widget.TextView)handler.PlatformView).Ellipsize = Android.Text.TextUtils.TruncateAt.End;
        });

        mauiAppBuilder.ConfigureMauiHandlers(events =>
        {
            // Without this handler mapping, PdfViewWithSearch has no platform view and cannot
            // render. The handler overrides Android-typed members, so it is built for Android only.
#if ANDROID
            events.AddHandler<PdfViewWithSearch, PdfViewWithSearchHandler>();
#endif
        });

        return mauiAppBuilder;
    }

    public static void RegisterPapyrusServices(this IServiceCollection services)
    {
        // All storage, repository and service types are singletons, so one instance is shared for
        // the app's lifetime.
        services.AddSingleton<DocumentMetadataDatabase>();
        services.AddSingleton<DocumentPageDatabase>();
        services.AddSingleton<FolderMetadataDatabase>();
        services.AddSingleton<UserDataDatabase>();
        services.AddSingleton<UnsentFavoritesDatabase>();

        services.AddSingleton<ILocalFileRepository, LocalFileRepository>();
        services.AddSingleton<ILocalMetadataRepository, LocalMetadataRepository>();
        services.AddSingleton<IRemoteFileRepository, RemoteFileRepository>();
        services.AddSingleton<IRemoteMetadataRepository, RemoteMetadataRepository>();

        services.AddSingleton<IDocumentParseService, DocumentParseService>();
        services.AddSingleton<QueueService>();

        services.AddSingleton<UserSessionService>();
        services.AddSingleton<IFileService, FileService>();
        services.AddSingleton<DocumentsService>();
        services.AddSingleton<IPapyrusService, PapyrusService>();
        services.AddSingleton<IPopupService, PopupService>();
        services.AddSingleton<IThemeResourceProvider, ThemeResourceProvider>();
        
        
        // VMs
        services.AddTransient<DocumentsListViewModel>();
    }
}
