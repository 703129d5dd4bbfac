using System;
using System.Net;
using System.Text;
using Results;

namespace WebRequests
{
    /// <summary>The HTTP session behind WebRequestHelper: fetches whose errors come back inside the result, and its cookies.</summary>
    internal interface IHttpSession
    {
        FetchResult GetText(string url, bool allowCache, string[] headers, Encoding encoding);
        FetchResult GetBytes(string url, bool allowCache, bool rawData);
        FetchResult PostBytes(string url, byte[] data, string contentType, string[] headers);
        CookieCollection GetCookies(Uri uri);
        bool SetCookies(string url, string name, string value);
        bool ApplyCookieHeader(string text);
        bool ApplyCookies(string text);
    }
}
