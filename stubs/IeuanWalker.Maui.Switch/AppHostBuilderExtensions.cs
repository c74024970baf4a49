// Stand-in for IeuanWalker.Maui.Switch (not served): the builder call that MauiProgram makes.
namespace IeuanWalker.Maui.Switch;

public static class AppHostBuilderExtensions
{
    /// <summary>
    /// The stand-in's switch is built from plain MAUI borders, so it needs no handler of its own:
    /// the builder is handed on as it is.
    /// </summary>
    public static MauiAppBuilder UseSwitch(this MauiAppBuilder builder) => builder;
}
