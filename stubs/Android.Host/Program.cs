// Stand-in for the Android host program: starts the app as a phone does when its icon is tapped
// (AppStart), with the device's state kept under the data folder, and prints the screen: the
// route the app shows once its start-up work is done, or the route given, as HTML. It does
// Android's part and no more; the app finds its back ends through INBOX_SERVER_URL.
using Android;
using Android.Host;
using CommunityToolkit.Maui.Views;

if (args.Length is < 1 or > 2)
{
    Console.Error.WriteLine("Usage: Android.Host <data folder> [route]");
    return 2;
}

var view = await AppStart.LaunchAsync(AndroidHost.Install(args[0]));
// Where the app itself goes first; a route given is then navigated to, as a tap on a link does.
string html = await view.RenderAsync();
if (args.Length > 1)
{
    html = await view.RenderAsync(args[1]);
}

Console.WriteLine(html);
foreach (var popup in Popup.OpenPopups)
{
    Console.Error.WriteLine($"Over the page: {popup.GetType().Name}");
}

return 0;
