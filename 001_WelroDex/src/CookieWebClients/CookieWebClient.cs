/*
 * Sends HTTP requests through HttpWebRequest and keeps a single cookie container per instance.
 * GetText, GetBytes and PostData each map their flags to a cache policy and call
 * GetHttpWebResponse. That method builds each request with CreateRequestInternal and follows
 * redirects itself, because automatic redirects are switched off. ReadResponseBytes then drains
 * the body. Any exception becomes a FetchResult rather than being thrown. The cookie methods read
 * and change the same container that every request and redirect hop uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Text;
using App.Cookies;
using Localization;
using Results;
using Support;
using WebClients;

namespace CookieWebClients
{
    public class CookieWebClient : WebClientBase
    {
        /// <summary>
        /// Shared by every request, redirect hop and cookie method of this instance, so cookies set
        /// by one response are sent with later requests.
        /// </summary>
        private CookieContainer cookieContainer;

        /// <summary>
        /// Runs once per process and gives the default proxy the current user's default
        /// credentials. Any exception, such as DefaultWebProxy being null, is swallowed so that
        /// type initialization cannot fail.
        /// </summary>
        static CookieWebClient()
        {
            try
            {
                WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultCredentials;
            }
            catch
            {

            }
        }

        public CookieWebClient()
        {
            // Math.Max(300, 100) evaluates to 300 cookies in total, with at most 100 per domain
            // and at most 20480 bytes per cookie.
            cookieContainer = new CookieContainer(Math.Max(300, 100), 100, 20480);
        }

        /// <summary>
        /// Turns raw "Name: value" header strings into request settings. When postData is given, it
        /// also writes the body before returning, so callers only need GetResponse.
        /// </summary>
        private HttpWebRequest CreateRequestInternal(string uri, string method, string[] headers, string contentType, byte[] postData, RequestCachePolicy requestCachePolicy, WebProxy proxy)
        {
            var userAgent = DefaultValues.GetUserAgent();
            var keepAlive = false;
            var decompressOptions = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            NameValueCollection headerCollection = null;
            if (headers != null && headers.Length > 0)
            {
                headerCollection = new NameValueCollection(headers.Length);

                foreach (var header in headers)
                {
                    // Each header must contain ':'. If one does not, IndexOf returns -1 and
                    // Substring throws, and the public methods turn that into a failed
                    // FetchResult. For "X-A: b" the key is "X-A" with its case kept, and the value
                    // is "b".
                    var index = header.IndexOf(':');
                    var key = header.Substring(0, index);
                    var value = header.Substring(index + 1).Trim(CookieHelpers.WhitespaceChars);
                    var lowerKey = key.ToLowerInvariant();

                    // This header is not passed through. It resets decompression to none and then
                    // re-adds GZip or Deflate only when the lowercased value contains the matching
                    // table entry. A value containing only the first entry yields GZip alone.
                    if (lowerKey == StringTable.Get(3168))
                    {
                        var cacheControl = value.ToLowerInvariant();
                        decompressOptions = DecompressionMethods.None;
                        if (cacheControl.Contains(StringTable.Get(3310)))
                        {
                            decompressOptions |= DecompressionMethods.GZip;
                        }
                        if (cacheControl.Contains(StringTable.Get(3322)))
                        {
                            decompressOptions |= DecompressionMethods.Deflate;
                        }
                    }
                    else if (lowerKey == StringTable.Get(3202))
                    {
                        // Keep-alive stays false unless the lowercased value equals the table
                        // entry exactly.
                        keepAlive = value.ToLowerInvariant() == StringTable.Get(3340);
                    }
                    else if (lowerKey == StringTable.Get(3226))
                    {
                        // Headers matching this entry are dropped entirely.
                        continue;
                    }
                    else if (lowerKey == StringTable.Get(3258))
                    {
                        // A header here overrides the contentType argument. When it is repeated,
                        // the last one wins.
                        contentType = value;
                    }
                    else if (lowerKey == StringTable.Get(3286))
                    {
                        userAgent = value;
                    }
                    else
                    {
                        // Repeated keys are grouped under one key by NameValueCollection, and each
                        // value is written separately below.
                        headerCollection.Add(key, value);
                    }
                }
            }

            // For a URI that does not yield an HttpWebRequest, the cast gives null and the next
            // line throws.
            var request = WebRequest.Create(uri) as HttpWebRequest;
            request.CachePolicy = requestCachePolicy;
            request.KeepAlive = keepAlive;
            request.UserAgent = userAgent;
            request.CookieContainer = cookieContainer;
            // Redirects are followed by GetHttpWebResponse so that every hop is recorded and its
            // cookies are kept.
            request.AllowAutoRedirect = false;
            request.Method = method;
            if (proxy != null)
            {
                request.Proxy = proxy;
            }
            request.AutomaticDecompression = decompressOptions;
            if (!string.IsNullOrEmpty(contentType))
            {
                request.ContentType = contentType;
            }
            if (postData != null)
            {
                // ContentLength has to be set before GetRequestStream is called.
                request.ContentLength = postData.Length;
            }

            if (headerCollection != null)
            {
                var originalHeader = request.Headers;
                var headerType = originalHeader.GetType();
                // WebHeaderCollection's non-public AddWithoutValidate skips the checks that the
                // public Add applies. If GetMethod finds no such method, addHeader is null and
                // Invoke throws.
                var addHeader = headerType.GetMethod("AddWithoutValidate", BindingFlags.NonPublic | BindingFlags.Instance);
                for (int i = 0; i < headerCollection.Count; i++)
                {
                    var key = headerCollection.GetKey(i);
                    var values = headerCollection.GetValues(i);

                    foreach (var value in values)
                    {
                        addHeader.Invoke(originalHeader, new object[] { key, value });
                    }
                }
            }

            if (postData != null)
            {
                // Opening the request stream commits the request, so every header and property
                // must already be set above.
                var reqStream = request.GetRequestStream();
                try
                {
                    reqStream.Write(postData, 0, postData.Length);
                }
                finally
                {
                    if (reqStream != null)
                        reqStream.Dispose();
                }

            }

            return request;
        }

        /// <summary>
        /// On return, redirectUris holds each absolute redirect target in the order it was visited.
        /// It is empty when no redirect occurred.
        /// </summary>
        private HttpWebResponse GetHttpWebResponse(string uri, string method, string[] headers, string contentType, byte[] postData, RequestCachePolicy requestCachePolicy, WebProxy proxy, out ArrayList redirectUris)
        {
            redirectUris = new ArrayList();

            var request = CreateRequestInternal(uri, method, headers, contentType, postData, requestCachePolicy, proxy);
            // HttpWebRequest throws WebException for error statuses, so only success and 3xx
            // responses reach the loop.
            var response = request.GetResponse() as HttpWebResponse;

            // Only 301, 302 and 307 are followed; other 3xx codes come back to the caller. Hops
            // are limited by the request's MaximumAutomaticRedirections.
            var redirectCount = 0;
            while (response.StatusCode == HttpStatusCode.Found || response.StatusCode == HttpStatusCode.MovedPermanently || response.StatusCode == HttpStatusCode.TemporaryRedirect)
            {
                // Cookies, Headers and StatusCode stay readable after Close, which frees the
                // connection before the next hop.
                response.Close();

                // Each hop's request is new, so the limit is the default of
                // MaximumAutomaticRedirections. With the default of 50, the 51st redirect throws.
                if (++redirectCount > request.MaximumAutomaticRedirections)
                {
                    throw new WebException("Too many automatic redirections were attempted.", WebExceptionStatus.ProtocolError);
                }

                var cookies = response.Cookies;
                foreach (Cookie cookie in cookies)
                {
                    if (!cookie.Expired)
                    {
                        this.cookieContainer.Add(cookie);
                    }
                }

                var location = response.Headers[StringTable.Get(3404)];

                // A relative Location is resolved against the current request's URI, while an
                // absolute one replaces it.
                var redirectUri = new Uri(request.RequestUri, location).ToString();
                redirectUris.Add(redirectUri);

                // A 307 repeats the original method and body. A 301 or 302 is re-sent with the
                // same method string GetText uses and with no body, though the headers and content
                // type are passed again.
                if (response.StatusCode == HttpStatusCode.TemporaryRedirect)
                {
                    request = CreateRequestInternal(redirectUri, method, headers, contentType, postData, requestCachePolicy, proxy);
                }
                else
                {
                    request = CreateRequestInternal(redirectUri, StringTable.Get(3424), headers, contentType, null, requestCachePolicy, proxy);
                }
                // Redirect hops always revalidate, whatever cache policy the caller chose.
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
                response = request.GetResponse() as HttpWebResponse;
            }

            return response;
        }

        private byte[] ReadResponseBytes(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            {
                byte[] result;
                // Read to the end: with automatic decompression Content-Length is that of the
                // compressed body (on Mono), not of the bytes the stream yields.
                using (var cache = new MemoryStream())
                {
                    // Copies the body in 8192-byte chunks. An empty body gives an empty array.
                    var tempBuffer = new byte[8192];
                    while (true)
                    {
                        var read = stream.Read(tempBuffer, 0, tempBuffer.Length);
                        if (read <= 0)
                        {
                            break;
                        }
                        cache.Write(tempBuffer, 0, read);
                    }
                    cache.Flush();
                    result = cache.ToArray();
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the decoded body text together with the redirect list, the raw header text, the
        /// content type and the status code.
        /// </summary>
        public FetchResult GetText(string url, bool isCacheEnabled, bool isOfflineCache, string[] customHeaders, Encoding encoding, WebProxy proxy)
        {
            try
            {
                // With caching off the policy is NoCacheNoStore. With caching on it is Revalidate
                // when isOfflineCache is set and Default otherwise.
                var cachePolicy = new RequestCachePolicy(isCacheEnabled ? (isOfflineCache ? RequestCacheLevel.Revalidate : RequestCacheLevel.Default) : RequestCacheLevel.NoCacheNoStore);
                ArrayList redirectUris;
                using (var response = this.GetHttpWebResponse(url, StringTable.Get(3424), customHeaders, null, null, cachePolicy, proxy, out redirectUris))
                {
                    var data = ReadResponseBytes(response);
                    var contentType = response.ContentType;
                    // Decoding uses the response Content-Type together with the caller's encoding
                    // argument.
                    var decodedSource = CookieHelpers.DecodeBytes(data, contentType, encoding);

                    return new FetchResult(redirectUris, response.Headers.ToString(), decodedSource, null) { ContentType = contentType, StatusCode = (int)response.StatusCode };
                }
            }
            catch (Exception exception)
            {
                // Error statuses, too many redirects and malformed headers all end up here as a
                // FetchResult carrying the exception.
                return new FetchResult(exception);
            }
        }

        /// <summary>
        /// Uses the same cache mapping as GetText but sends no custom headers and returns the raw
        /// bytes undecoded.
        /// </summary>
        public FetchResult GetBytes(string serviceUrl, bool isCacheEnabled, bool isOfflineCache, WebProxy proxy)
        {
            try
            {
                var cachePolicy = new RequestCachePolicy(isCacheEnabled ? (isOfflineCache ? RequestCacheLevel.Revalidate : RequestCacheLevel.Default) : RequestCacheLevel.NoCacheNoStore);
                ArrayList redirectUris;
                using (var response = this.GetHttpWebResponse(serviceUrl, StringTable.Get(3424), null, null, null, cachePolicy, proxy, out redirectUris))
                {
                    var data = ReadResponseBytes(response);
                    var networkResponseModel = new FetchResult(response.Headers.ToString(), data) { ContentType = response.ContentType, StatusCode = (int)response.StatusCode };
                    networkResponseModel.Uris = redirectUris;

                    return networkResponseModel;
                }
            }
            catch (Exception exception)
            {
                return new FetchResult(exception);
            }
        }

        /// <summary>
        /// Always uses the Default cache policy. CreateRequestInternal writes contentBytes, and a
        /// 301 or 302 response causes the follow-up request to go out without them.
        /// </summary>
        public FetchResult PostData(string url, byte[] contentBytes, string contentType, string[] customHeaders, WebProxy proxy)
        {
            try
            {
                var policy = new RequestCachePolicy(RequestCacheLevel.Default);
                ArrayList redirectUris;
                using (var response = GetHttpWebResponse(url, StringTable.Get(3434), customHeaders, contentType, contentBytes, policy, proxy, out redirectUris))
                {
                    var data = ReadResponseBytes(response);
                    var networkResponseModel = new FetchResult(response.Headers.ToString(), data) { ContentType = response.ContentType, StatusCode = (int)response.StatusCode };
                    networkResponseModel.Uris = redirectUris;

                    return networkResponseModel;
                }
            }
            catch (Exception exception)
            {
                return new FetchResult(exception);
            }
        }

        public string GetCookieHeader(string uri)
        {
            // An invalid uri string makes new Uri throw, and that exception propagates here rather
            // than being turned into a FetchResult.
            return this.cookieContainer.GetCookieHeader(new Uri(uri));
        }

        public void SetCookieHeader(string uri, string data)
        {
            this.cookieContainer.SetCookies(new Uri(uri), data);
        }

        public CookieCollection GetCookies(Uri uri)
        {
            return this.cookieContainer.GetCookies(uri);
        }

        public CookieContainer GetCookieContainer()
        {
            return this.cookieContainer;
        }

        /// <summary>
        /// With an empty name, value is parsed as a whole cookie header. Otherwise name and value
        /// are joined with a table separator. The method returns true whenever SetCookies does not
        /// throw.
        /// </summary>
        public bool SetCookie(string url, string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                cookieContainer.SetCookies(new Uri(url), value);
            }
            else
            {
                cookieContainer.SetCookies(new Uri(url), name + StringTable.Get(2002) + value);
            }

            return true;
        }

        public bool ExpireCookies(string cookieName)
        {
            List<Uri> uris = new List<Uri>();
            // index is the position just after the first '@'. It is zero when there is no '@', and
            // equal to the length when '@' is the last character.
            int index = cookieName.IndexOf('@') + 1;
            if (index > 0 && index < cookieName.Length)
            {
                // Every occurrence of one table entry is removed from the text after '@'. The text
                // is then cut by two characters if it starts with another entry, and two URIs are
                // formed from it with two different prefixes.
                var domain = cookieName.Substring(index).Replace(StringTable.Get(3446), string.Empty);

                if (domain.StartsWith(StringTable.Get(3452)))
                {
                    domain = domain.Substring(2);
                }
                uris.Add(new Uri(StringTable.Get(2182) + domain));
                uris.Add(new Uri(StringTable.Get(3460) + domain));
            }
            else
            {
                Uri uri = null;

                // Without a usable '@' part, the whole name must parse as an absolute URI, or
                // nothing is expired.
                if (Uri.TryCreate(cookieName, UriKind.Absolute, out uri))
                {
                    uris.Add(uri);
                }
            }

            // The method returns false only when no URI could be formed. It returns true even if
            // no cookies matched.
            if (!uris.Any())
            {
                return false;
            }

            CookieCollection cookies;
            foreach (var uri in uris)
            {
                // Each cookie for these URIs is flagged expired and added back to the container.
                cookies = cookieContainer.GetCookies(uri);

                foreach (Cookie cookie in cookies)
                {
                    cookie.Expired = true;
                    cookieContainer.Add(cookie);
                }
            }

            return true;
        }

        public bool ExpireCookiesForHost(string cookieName)
        {
            // Behaves exactly like ExpireCookies.
            return this.ExpireCookies(cookieName);
        }

        public bool IsCookieSharingEnabled(string url)
        {
            // Cookie sharing is never reported for any URL.
            return false;
        }

        /// <summary>The client's own cookie container is always in use.</summary>
        public bool IsCookieStoreEnabled(string cookieNameWithoutPath)
        {
            return true;
        }
    }
}
