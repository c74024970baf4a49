// Stand-in for Plugin.Connectivity (not served): only the types the app's ServicesExtensions
// registers. Nothing in the app resolves them (it reads MAUI's Connectivity), so they hold no
// members.
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : Abstractions.IConnectivity
    {
    }
}
