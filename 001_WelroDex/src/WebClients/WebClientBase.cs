using System;
using System.Net;
using System.Text;
using Results;

namespace WebClients
{
    /// <summary>
    /// What the web layer asks of an HTTP client: fetches whose errors come back inside the result,
    /// and the client's cookie store.
    /// </summary>
    internal interface WebClientBase
    {
        FetchResult GetText(string url, bool isCacheEnabled, bool isOfflineCache, string[] customHeaders, Encoding encoding, WebProxy proxy);
        FetchResult GetBytes(string serviceUrl, bool isCacheEnabled, bool isOfflineCache, WebProxy proxy);
        FetchResult PostData(string url, byte[] contentBytes, string contentType, string[] customHeaders, WebProxy proxy);
        string GetCookieHeader(string uri);
        void SetCookieHeader(string uri, string data);
        CookieCollection GetCookies(Uri uri);
        CookieContainer GetCookieContainer();
        bool SetCookie(string url, string name, string value);
        bool ExpireCookies(string cookieName);
        bool ExpireCookiesForHost(string cookieName);
        bool IsCookieSharingEnabled(string url);
        bool IsCookieStoreEnabled(string cookieNameWithoutPath);
    }
}
