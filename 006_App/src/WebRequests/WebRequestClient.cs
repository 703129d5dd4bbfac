using System;
using System.Net;
using System.Text;
using CookieWebClients;
using Results;

namespace WebRequests
{
    /// <summary>The managed session: WelroDex's cookie-keeping client behind this program's session contract.</summary>
    internal class WebRequestClient : IHttpSession
    {
        private readonly CookieWebClient client = new CookieWebClient();

        public FetchResult GetText(string url, bool allowCache, string[] headers, Encoding encoding)
        {
            return client.GetText(url, allowCache, false, headers, encoding, null);
        }

        public FetchResult GetBytes(string url, bool allowCache, bool rawData)
        {
            return client.GetBytes(url, allowCache, rawData, null);
        }

        public FetchResult PostBytes(string url, byte[] data, string contentType, string[] headers)
        {
            return client.PostData(url, data, contentType, headers, null);
        }

        public CookieCollection GetCookies(Uri uri)
        {
            return client.GetCookies(uri);
        }

        public bool SetCookies(string url, string name, string value)
        {
            return client.SetCookie(url, name, value);
        }

        public bool ApplyCookieHeader(string text)
        {
            return client.ExpireCookies(text);
        }

        public bool ApplyCookies(string text)
        {
            return client.ExpireCookiesForHost(text);
        }
    }
}
