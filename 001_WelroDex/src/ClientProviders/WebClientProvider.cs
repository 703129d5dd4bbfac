/*
 * Abstract source of a WebClientBase; subclasses choose which instance GetClient returns.
 */
using WebClients;

namespace ClientProviders
{
    internal abstract class WebClientProvider
    {
        internal abstract WebClientBase GetClient();
    }
}
