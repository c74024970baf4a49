// Stand-in for the app's back ends: starts the server (see InboxServerApp) and prints its address.
using InboxServer;

WebApplication app = InboxServerApp.Create(args);
app.Start();
Console.WriteLine(app.Urls.First());
app.WaitForShutdown();
