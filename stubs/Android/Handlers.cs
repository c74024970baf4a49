// Stand-in for what MAUI's Android handlers give the app's elements, though nothing is drawn
// here: the application's handler, whose services hold an animation manager as a phone's with
// animations turned off does it (each animation jumps to its last frame and completes at once),
// and each WebView's handler, whose platform view is the stand-in Android WebView and which
// answers a script as a blank page does (no page is fetched or drawn).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Android;

internal static class HostHandlers
{
    /// <summary>
    /// Gives the application its handler, as MauiApplication.OnCreate does on a phone.
    /// </summary>
    public static void AttachApplication(IApplication application, IServiceProvider services) =>
        application.Handler = new HostElementHandler(new HostMauiContext(services));

    /// <summary>
    /// Gives each WebView in the window, now and as pages are added, a handler in the
    /// application's context, as a phone does when the view is shown.
    /// </summary>
    public static void AttachWebViews(IWindow window, IMauiContext context)
    {
        var element = (Element)window;
        foreach (var webView in ((IVisualTreeElement)element).GetVisualTreeDescendants().OfType<Microsoft.Maui.Controls.WebView>())
        {
            AttachWebView(webView, context);
        }

        element.DescendantAdded += (_, e) =>
        {
            if (e.Element is Microsoft.Maui.Controls.WebView webView)
            {
                AttachWebView(webView, context);
            }
        };
    }

    private static void AttachWebView(Microsoft.Maui.Controls.WebView webView, IMauiContext context)
    {
        if (webView.Handler == null)
        {
            webView.Handler = new HostWebViewHandler(context);
        }
    }
}

/// <summary>
/// The app's services, with the animation manager of a phone whose animations are turned off.
/// </summary>
internal sealed class HostMauiContext(IServiceProvider appServices) : IMauiContext, IServiceProvider
{
    private readonly IAnimationManager _animationManager = new AnimationManager(new AnimationsOffTicker());

    public IServiceProvider Services => this;

    public IMauiHandlersFactory Handlers => appServices.GetRequiredService<IMauiHandlersFactory>();

    public object GetService(Type serviceType) =>
        serviceType == typeof(IAnimationManager) ? _animationManager : appServices.GetService(serviceType);

    /// <summary>
    /// A ticker that reports the system's animations off: MAUI then finishes each animation at once.
    /// </summary>
    private sealed class AnimationsOffTicker : Ticker
    {
        public AnimationsOffTicker()
        {
            SystemEnabled = false;
        }
    }
}

/// <summary>
/// A handler that keeps its element and context and draws nothing.
/// </summary>
internal class HostElementHandler(IMauiContext context) : IViewHandler
{
    public object PlatformView { get; protected init; }

    public IElement VirtualView { get; private set; }

    IView IViewHandler.VirtualView => VirtualView as IView;

    public IMauiContext MauiContext { get; private set; } = context;

    public bool HasContainer { get; set; }

    public object ContainerView => null;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    public void UpdateValue(string property)
    {
    }

    public virtual void Invoke(string command, object args = null)
    {
    }

    public void DisconnectHandler() => VirtualView = null;

    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

    public void PlatformArrange(Rect frame)
    {
    }
}

/// <summary>
/// A WebView's handler: its platform view is the stand-in Android WebView, and a script is
/// evaluated as on a blank page, whose document is empty: reading the document's markup gives
/// the empty document, anything else finds nothing and gives null.
/// </summary>
internal sealed class HostWebViewHandler : HostElementHandler
{
    private const string BlankDocument = "<html><head></head><body></body></html>";

    public HostWebViewHandler(IMauiContext context) : base(context)
    {
        PlatformView = new Android.Webkit.WebView(Android.App.Application.Context);
    }

    public override void Invoke(string command, object args = null)
    {
        if (command == nameof(IWebView.EvaluateJavaScriptAsync) && args is EvaluateJavaScriptAsyncRequest request)
        {
            request.TrySetResult(request.Script.Trim().TrimEnd(';') == "document.documentElement.outerHTML" ? $"\"{BlankDocument}\"" : "null");
        }
    }
}
