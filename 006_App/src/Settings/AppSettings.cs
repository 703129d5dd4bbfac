/*
 * Plain public fields for client id, secret, redirect URI, scope and token endpoint.
 */
namespace Settings
{
    internal class AppSettings
    {
        public string ClientId;

        public string ClientSecret;

        public string RedirectUri;

        public string Scope;

        public string TokenEndpoint;
    }
}
