/*
 * Holds a default host string, set once to the text form of IPAddress.Any.
 */
namespace Networking.Defaults
{
    static class NetworkDefaults {
        internal static string DefaultHost;
        static NetworkDefaults() {
            DefaultHost = System.Net.IPAddress.Any.
                ToString();
        }
    }
}
