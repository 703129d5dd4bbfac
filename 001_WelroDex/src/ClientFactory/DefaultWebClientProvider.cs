/*
 * Picks one shared web client per process in the static constructor: a WebFetcher when
 * PlatformInfo.CanUseWinInet() returns true, otherwise a CookieWebClient. Every GetClient call
 * then returns that same instance.
 */
using ClientProviders;
using CookieWebClients;
using PlatformChecks;
using WebClients;
using WinInetClient;

namespace ClientFactory
{
    internal class DefaultWebClientProvider : WebClientProvider
    {
        private static WebClientBase client;

        static DefaultWebClientProvider()
        {
            if (PlatformInfo.CanUseWinInet())
            {
                client = new WebFetcher();
            }
            else
            {
                client = new CookieWebClient();
            }
        }

        internal override WebClientBase GetClient()
        {
            return client;
        }
    }
}
