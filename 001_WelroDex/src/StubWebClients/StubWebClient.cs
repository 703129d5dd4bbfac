/*
 * Implements WebClientBase without any network access or cookie storage. GetText, GetBytes and
 * PostData each return a FetchResult carrying a NotImplementedException. Cookie reads return an
 * empty string or new empty collections, and writes do nothing. Cookie expiry and setting report
 * false, while the store is reported as enabled.
 */
using System;
using System.Net;
using System.Text;
using Results;
using WebClients;

namespace StubWebClients
{
    internal class StubWebClient : WebClientBase
    {
        public FetchResult GetText(string url, bool isCacheEnabled, bool isOfflineCache, string[] customHeaders, Encoding encoding, WebProxy proxy)
        {
            return new FetchResult(new NotImplementedException());
        }

        public FetchResult GetBytes(string serviceUrl, bool isCacheEnabled, bool isOfflineCache, WebProxy proxy)
        {
            return new FetchResult(new NotImplementedException());
        }

        public FetchResult PostData(string url, byte[] contentBytes, string contentType, string[] customHeaders, WebProxy proxy)
        {
            return new FetchResult(new NotImplementedException());
        }

        public string GetCookieHeader(string uri)
        {
            return string.Empty;
        }

        public void SetCookieHeader(string uri, string data)
        {
        }

        public CookieCollection GetCookies(Uri uri)
        {
            return new CookieCollection();
        }

        public CookieContainer GetCookieContainer()
        {
            // A fresh container is returned on each call, so cookies added to one are not seen by
            // later calls.
            return new CookieContainer();
        }

        public bool SetCookie(string url, string name, string value)
        {
            return false;
        }

        public bool ExpireCookies(string cookieName)
        {
            return false;
        }

        public bool ExpireCookiesForHost(string cookieName)
        {
            return false;
        }

        public bool IsCookieSharingEnabled(string url)
        {
            return false;
        }

        public bool IsCookieStoreEnabled(string cookieNameWithoutPath)
        {
            // Reports true, matching CookieWebClient, even though nothing is kept.
            return true;
        }
    }
}
