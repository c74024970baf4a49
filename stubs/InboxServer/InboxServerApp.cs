// Stand-in for the app's back ends: builds the server. Each back end's routes live in their own
// file under Routes/ and are mapped here; all of them share the state in State/.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using InboxServer.Routes;
using InboxServer.State;

namespace InboxServer;

public static class InboxServerApp
{
    /// <summary>
    /// Builds the server from its settings, given as --name=value: port (0 takes a free one),
    /// state (the JSON file the state is kept in), seed (the JSON file an empty state starts from,
    /// see seed.json), cert and key (the PEM files make-cert.sh makes).
    /// It listens on 127.0.0.1 over HTTPS only: on that port, and on 443 for MSAL's authority check
    /// (AdfsRoutes.WebFingerSocket).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        IConfiguration settings = builder.Configuration;
        int port = settings.GetValue("port", 5443);
        X509Certificate2 certificate = X509Certificate2.CreateFromPemFile(settings["cert"] ?? "/tmp/inbox-server-cert/server.crt", settings["key"] ?? "/tmp/inbox-server-cert/server.key");
        ulong? webFinger = AdfsRoutes.WebFingerSocket();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate));
            if (webFinger is ulong socket)
            {
                kestrel.ListenHandle(socket, listen => listen.UseHttps(certificate));
            }
        });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var state = new ServerState(settings["state"] ?? ".local/state.json");
        if (settings["seed"] is string seed)
        {
            Seed.Apply(state, seed);
        }
        builder.Services.AddSingleton(state);

        WebApplication app = builder.Build();
        app.MapTableRoutes();
        app.MapInboxApiRoutes();
        app.MapServiceMonitorRoutes();
        app.MapPapyrusRoutes();
        app.MapAdfsRoutes();
        app.MapTascRoutes();
        app.MapAdminRoutes();
        return app;
    }
}
