// Stand-in for Mopups (not served): the builder call that MauiProgram makes.
namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    /// <summary>
    /// The stand-in's popups are plain pages kept by MopupService, so no platform renderer or
    /// handler is needed: the builder is handed on as it is.
    /// </summary>
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
}
