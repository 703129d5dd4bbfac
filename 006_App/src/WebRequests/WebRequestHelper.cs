using System;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Results;

namespace WebRequests
{
    internal static class WebRequestHelper
    {
        private static IHttpSession session;

        static WebRequestHelper()
        {
            if (ComHelper.IsComAvailable())
                session = new ComSessions.ComHttpSession();
            else
                session = new WebRequestClient();
        }

        /// <summary>
        /// A service's address: the settings may hold another URL under the name the code uses
        /// for it (a key such as "Geo", or the address itself).
        /// </summary>
        internal static string ServiceUrl(string name)
        {
            return HtkJSeBvm6As3dyZ716.SettingsStore.GetInstance().StringItem(name, name);
        }

        internal delegate FetchResult GetPageDelegate(string url, bool allowCache, string[] headers, Encoding encoding);
        internal delegate FetchResult PostPageDelegate(string url, byte[] data, string contentType, string[] headers);

        public static FetchResult FetchPage(object url)
        {
            return FetchPageWithCache(url, true);
        }
        public static FetchResult FetchPageWithCache(object url, bool allowCache)
        {
            return FetchPageFull(url, allowCache, null, Encoding.UTF8);
        }
        public static FetchResult FetchPageWithHeaders(object url, object headers)
        {
            return FetchPageFull(url, true, headers, Encoding.UTF8);
        }
        public static FetchResult FetchPageFull(object url, bool allowCache, object headers, object encoding)
        {
            return session.GetText((string)url, allowCache, (string[])headers, (Encoding)encoding);
        }
        public static FetchResult[] FetchPages(List<string> urls)
        {
            return FetchPagesAsync(urls, 0, true, null, Encoding.UTF8);
        }
        public static FetchResult[] FetchPagesWithEncoding(List<string> urls, object encoding)
        {
            return FetchPagesAsync(urls, 0, true, null, encoding);
        }
        public static FetchResult[] FetchPagesDelayed(List<string> urls, int timeSleep)
        {
            return FetchPagesAsync(urls, timeSleep, true, null, Encoding.UTF8);
        }
        public static FetchResult[] FetchPagesWithHeaders(List<string> urls, object headers)
        {
            return FetchPagesAsync(urls, 0, true, headers, Encoding.UTF8);
        }
        public static FetchResult[] FetchPagesDelayedWithHeaders(List<string> urls, int timeSleep, object headers)
        {
            return FetchPagesAsync(urls, timeSleep, true, headers, Encoding.UTF8);
        }
        public static FetchResult[] FetchPagesDelayedAlt(List<string> urls, int timeSleep, bool allowCache)
        {
            return FetchPagesAsync(urls, timeSleep, allowCache, null, Encoding.UTF8);
        }
        public static FetchResult[] FetchPagesAsync(List<string> urls, int timeSleep, bool allowCache, object headers, object encoding)
        {
            var returnValue = new List<FetchResult>();
            try
            {
                var worker = new GetPageDelegate(FetchPageFull);
                var results = new ArrayList();
                foreach (string url in urls)
                {
                    results.Add(worker.BeginInvoke(url, allowCache, (string[])headers, (Encoding)encoding, null, null));
                    if (timeSleep != 0)
                        Thread.Sleep(timeSleep);
                }
                foreach (IAsyncResult result in results)
                {
                    returnValue.Add(worker.EndInvoke(result));
                }
                return returnValue.ToArray();
            }
            catch (Exception ex)
            {
                returnValue.Add(new FetchResult(ex));
                return returnValue.ToArray();
            }
        }
        public static FetchResult FetchPageNoCache(object url)
        {
            return FetchPageNoCacheFlag(url, false);
        }
        public static FetchResult FetchPageNoCacheFlag(object url, bool allowCache)
        {
            return FetchPageRaw(url, allowCache, false);
        }
        public static FetchResult FetchPageRaw(object url, bool allowCache, bool rawData)
        {
            return session.GetBytes((string)url, allowCache, rawData);
        }
        public static FetchResult PostPayloadDefault(object url, object data)
        {
            return PostPayloadWithHeaders(url, data, "application/x-www-form-urlencoded");
        }
        public static FetchResult PostPayloadWithHeaders(object url, object data, object contentType)
        {
            return PostPayloadFull(url, data, contentType, null);
        }
        public static FetchResult PostPayloadFull(object url, object data, object contentType, object headers)
        {
            return session.PostBytes((string)url, (byte[])data, (string)contentType, (string[])headers);
        }
        public static FetchResult[] PostPagesAsync(List<string> urls, List<string> postDataList, int timeSleep)
        {
            var returnValue = new List<FetchResult>();
            try
            {
                var worker = new PostPageDelegate(PostPayloadFull);
                var results = new ArrayList();
                for (int i = 0; i < postDataList.Count; i++)
                {
                    byte[] data = Encoding.ASCII.GetBytes(postDataList[i]);
                    results.Add(worker.BeginInvoke(urls[i], data, "application/x-www-form-urlencoded", null, null, null));
                    if (timeSleep != 0)
                        Thread.Sleep(timeSleep);
                }
                foreach (IAsyncResult result in results)
                {
                    returnValue.Add(worker.EndInvoke(result));
                }
                return returnValue.ToArray();
            }
            catch (Exception ex)
            {
                returnValue.Add(new FetchResult(ex));
                return returnValue.ToArray();
            }
        }
        public static CookieCollection GetCookies(object url)
        {
            return session.GetCookies((Uri)url);
        }
        public static bool IsValueMatch(object url, object name, object value)
        {
            return session.SetCookies((string)url, (string)name, (string)value);
        }
        public static bool IsValidUrl(object url)
        {
            return session.ApplyCookieHeader((string)url);
        }
        public static bool IsWellFormed(object url)
        {
            return session.ApplyCookies((string)url);
        }
    }
}
