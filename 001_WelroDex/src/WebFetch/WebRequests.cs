/*
 * Sends HTTP GET and POST requests through a replaceable client taken from Provider and returns
 * FetchResult values. Most public methods are overload chains that fill in defaults, such as cache
 * allowed, no resync, UTF-8 and no proxy, and end in one of a few core paths. These are a single
 * GetText, GetBytes or PostData call; a loop that cuts a URL list into blocks sized by
 * configuration and starts each block's requests concurrently; or PostRawBody, which builds the
 * standard headers before posting. Form posts flatten a NameValueCollection into a dictionary and
 * then into a key=value body joined by &. Shared state is limited to the three static fields, and
 * the client is asked from Provider again on every access.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using ClientFactory;
using ClientProviders;
using Results;
using WebClients;

namespace WebFetch
{
	/// <summary>
	/// Static class to hold global attributes
	/// </summary>
	static class WebRequests
    {
        /// <summary>
        /// Public and not readonly, so any code can reassign it at run time.
        /// </summary>
        public static string DefaultEndpoint = "http://service.example";

        /// <summary>
        /// Public and writable; because inet reads this field on every access, assigning a new
        /// provider redirects every later request, including the cookie helpers, to whatever client
        /// it hands out.
        /// </summary>
        public static WebClientProvider Provider = new DefaultWebClientProvider();

        /// <summary>
        /// Used by every overload that takes no Encoding argument, so text responses are decoded as
        /// UTF-8 unless the caller passes another encoding.
        /// </summary>
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;

        /// <summary>
        /// Размер блока запроса
        /// </summary>
        public static int GetBatchSize() {
            // Reads the TASK/SLICE_SIZE setting on each call, so a changed setting takes effect on
            // the next loop step of a batch already running.
            int slice_size;
            // A missing, non-numeric, zero or negative setting falls back to 6; for example "abc"
            // or "-3" both give 6, while "10" gives 10.
            if(!int.TryParse(AppConfig.Settings.StringItem("TASK", "SLICE_SIZE"), out slice_size) || slice_size <= 0)
                slice_size = 6;

            return slice_size;
        }

        /// <summary>
        /// Each access calls GetClient again; the batch helpers bind a delegate to one client per
        /// block so all requests in that block go through the same client object.
        /// </summary>
        private static WebClientBase inet {
            get { return Provider.GetClient(); }
        }

        /// <summary>
        /// HTTP request procedure.
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult Get(string url) {
            // Allows the cache and uses the default encoding with no extra headers.
            return GetWithCache(url, true);
        }

        /// <summary>
        /// HTTP request procedure.
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <param name="allow_cache">Allow use of cache</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult GetWithCache(string url, bool allow_cache) {
            return GetWithOptions(url, allow_cache, null, DefaultEncoding);
        }

        /// <summary>
        /// Headers use the "Name: value" form described for GetAllBatched; cache stays allowed.
        /// </summary>
        public static FetchResult GetWithHeaders(string url, string[] headers) {
            return GetWithOptions(url, true, headers, DefaultEncoding);
        }

        /// <summary>
        /// Skips the GetWithOptions chain so a proxy can be given; cache is allowed and
        /// resync_request is off.
        /// </summary>
        public static FetchResult GetWithProxy(string url, string[] headers, System.Net.WebProxy proxy) {
            return GetFromNetwork(url, true, false, headers, DefaultEncoding, proxy);
        }

        public static FetchResult GetWithOptions(string url, bool allow_cache, string[] headers, Encoding enc) {
            return GetWithEncoding(url, allow_cache, false, headers, enc);
        }

        public static FetchResult GetWithEncoding(string url, bool allow_cache, bool resync_request, string[] headers, Encoding enc) {
            return GetFromNetwork(url, allow_cache, resync_request, headers, enc, null);
        }

        /// <summary>
        /// All single-URL GET overloads end here; the client's GetText does the request and the
        /// result is returned unchanged.
        /// </summary>
        public static FetchResult GetFromNetwork(string url, bool allow_cache, bool resync_request, string[] headers, Encoding enc, System.Net.WebProxy proxy) {
            FetchResult resp = inet.GetText(url, allow_cache, resync_request, headers, enc, proxy);
            return resp;
        }

        /// <summary>
        /// HTTP request procedure.
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult GetSingle(string url) {
            // A delay of 0 means no sleep after the request is started.
            return GetSingleWithDelay(url, 0);
        }

        public static FetchResult GetSingleWithDelay(string url, int resync) {
            // Wraps the single URL in a one-element list and takes element 0; any delay in resync
            // is slept after that one request is started.
            return GetAllBatched(new List<string>(new string[] { url }), resync, true, null, DefaultEncoding)[0];
        }

        /// <summary>
        /// HTTP request procedure.
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <param name="cookies">request headers</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult GetSingleWithList(string url, List<string> cookies) {
            // The list passed as cookies is sent as request headers, so each entry needs the
            // "Name: value" form; a null list throws before any request is made.
            return GetAllWithHeaders(new List<string>(new string[] { url }), cookies.ToArray())[0];
        }

        public static FetchResult[] GetAll(List<string> urls) {
            // Same as the other GetAll overloads: no delay, cache allowed, default encoding unless
            // one is passed.
            return GetAllBatched(urls, 0, true, null, DefaultEncoding);
        }

        public static FetchResult[] GetAllWithEncoding(List<string> urls, Encoding enc) {
            return GetAllBatched(urls, 0, true, null, enc);
        }

        public static FetchResult[] GetAllWithFlag(List<string> urls, bool allow_cache, Encoding enc) {
            return GetAllBatched(urls, 0, allow_cache, null, enc);
        }

        public static FetchResult[] GetAllWithDelay(List<string> urls, int resync) {
            return GetAllBatched(urls, resync, true, null, DefaultEncoding);
        }

        public static FetchResult[] GetAllWithHeaders(List<string> urls, string[] headers) {
            return GetAllBatched(urls, 0, true, headers, DefaultEncoding);
        }

        public static FetchResult[] GetAllWithDelayAndHeaders(List<string> urls, int resync, string[] headers) {
            return GetAllBatched(urls, resync, true, headers, DefaultEncoding);
        }

        /// <summary>
        /// HTTP request cyclic processing
        /// </summary>
        /// <param name="urls">URL list for request</param>
        /// <param name="resync">Time outs in milliseconds between the requests</param>
        /// <param name="allow_cache">Allow use cache</param>
        /// <returns>calculeted array</returns>
        public static FetchResult[] GetAllWithCacheFlag(List<string> urls, int resync, bool allow_cache) {
            // A nonzero resync makes the calling thread sleep that many milliseconds after each
            // request in a block is started.
            return GetAllBatched(urls, resync, allow_cache, null, DefaultEncoding);
        }

        /// <summary>
        /// HTTP request cyclic processing
        /// </summary>
        /// <param name="urls">URL list for request</param>
        /// <param name="resync">Time outs in milliseconds between the requests</param>
        /// <param name="allow_cache">Allow use cache</param>
        /// <param name="headers">Additional request headers. Setting format: "Header: value of"</param>
        /// <param name="enc">Encoding for deserialization requests</param>
        /// <returns>calculeted array</returns>
        public static FetchResult[] GetAllBatched(List<string> urls, int resync, bool allow_cache, string[] headers, Encoding enc) {
            // Fixes resync_request to false and leaves the proxy out.
            return GetAllBatchedNoProxy(urls, resync, allow_cache, false, headers, enc);
        }

        /// <summary>
        /// HTTP request cyclic processing
        /// </summary>
        /// <param name="urls">URL list for request</param>
        /// <param name="resync">Time outs in milliseconds between the requests</param>
        /// <param name="allow_cache">Allow use cache</param>
        /// <param name="resync_request">Request with re-synchronization</param>
        /// <param name="headers">Additional request headers. Setting format: "Header: value of"</param>
        /// <param name="enc">Encoding for deserialization requests</param>
        /// <returns>calculeted array</returns>
        public static FetchResult[] GetAllBatchedNoProxy(List<string> urls, int resync, bool allow_cache, bool resync_request, string[] headers, Encoding enc) {
            return GetAllBatchedCore(urls, resync, allow_cache, resync_request, headers, enc, null);
        }

        /// <summary>
        /// HTTP request cyclic by Block
        /// </summary>
        /// <param name="urls">URL list for request</param>
        /// <param name="resync">Time outs in milliseconds between the requests</param>
        /// <param name="allow_cache">Allow use cache</param>
        /// <param name="resync_request">Request with re-synchronization</param>
        /// <param name="headers">Additional request headers. Setting format: "Header: value of"</param>
        /// <param name="enc">Encoding for deserialization requests</param>
        /// <param name="proxy">Прокси для запросов</param>
        /// <returns>calculeted array</returns>
        public static FetchResult[] GetAllBatchedCore(List<string> urls, int resync, bool allow_cache, bool resync_request, string[] headers, Encoding enc, System.Net.WebProxy proxy) {
            // Results are appended block by block in URL order, so without exceptions element i of
            // the result belongs to urls[i]. An empty list skips the loop and returns an empty
            // array.
            List<FetchResult> res = new List<FetchResult>();
            List<string> block = new List<string>();
            block.Clear();

            // The step re-reads the batch size, and block_size below is clipped to what is left.
            // With 14 URLs and size 6: i=0 takes 6, i=6 takes 6 (6+6=12 is under 14), i=12 takes
            // 14-12=2.
            for (int i = 0; i < urls.Count; i += GetBatchSize()) {
                block.Clear();
                int block_size = GetBatchSize();
                // When i+block_size equals the count exactly, the clipped value equals the full
                // size, so the >= check changes nothing in that case.
                if (i + block_size >= urls.Count)
                    block_size = urls.Count - i;

                // Only fails if the remaining count is zero or negative, which the loop bound
                // already rules out while the batch size stays positive.
                if (block_size > 0)
                    block.AddRange(urls.GetRange(i, block_size));

                // Each block finishes completely before the next one starts, so at most one
                // block's worth of requests is in flight at a time.
                res.AddRange(FetchBlock(block, resync, allow_cache, resync_request, headers, enc, proxy));
            }

            return res.ToArray();
        }

        private static FetchResult[] FetchBlock(List<string> urls, int resync, bool allow_cache, bool resync_request, string[] headers, Encoding enc, System.Net.WebProxy proxy) {
            List<FetchResult> res = new List<FetchResult>();
            try {
                // The delegate is bound to GetText on the client returned by this single inet
                // access, and BeginInvoke below runs each call asynchronously.
                CachedFetch get_async = new CachedFetch(inet.GetText);
                System.Collections.ArrayList async_list = new System.Collections.ArrayList();

                foreach (string url in urls) {
                    // Both BeginInvoke callback arguments are null, so completion is only observed
                    // through EndInvoke in the loop after this one.
                    async_list.Add(get_async.BeginInvoke(url, allow_cache, resync_request, headers, enc, proxy, null, null));
                    // The sleep blocks the calling thread after each start, including the last, so
                    // a block of n URLs adds about n*resync milliseconds.
                    if (resync != 0)
                        System.Threading.Thread.Sleep(resync);
                }
                // EndInvoke is called in start order and waits for each call in turn, so results
                // keep the order of urls regardless of which request finishes first.
                foreach (IAsyncResult ar in async_list)
                    res.Add(get_async.EndInvoke(ar));
                return res.ToArray();
            }
            catch (Exception e) {
                res.Add(new FetchResult(e));
                return res.ToArray();
            }
        }

        /// <summary>
        /// HTTP request procedure with re-synchronization
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult GetNoCache(string url) {
            // Passes allow_cache false and use_get_http false with no proxy.
            return GetNoCacheWithFlag(url, false);
        }

        public static FetchResult GetNoCacheWithFlag(string url, bool allow_cache) {
            return GetNoCacheWithResync(url, allow_cache, false);
        }

        public static FetchResult GetNoCacheWithResync(string url, bool allow_cache, bool use_get_http) {
            return GetNoCacheWithProxy(url, allow_cache, use_get_http, null);
        }

        /// <summary>
        /// HTTP request procedure with re-synchronization
        /// </summary>
        /// <param name="url">URL of request</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult GetNoCacheWithProxy(string url, bool allow_cache, bool use_get_http, System.Net.WebProxy proxy) {
            // Uses the client's GetBytes rather than GetText, so no Encoding is involved on this
            // path.
            return inet.GetBytes(url, allow_cache, use_get_http, proxy);
        }

        /// <summary>
        /// Cyclic requests procedure with re-synchronization
        /// </summary>
        /// <param name="urls">List of request URL</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult[] GetAllNoCache(List<string> urls) {
            // Calls GetAllNoCacheWithResync with allow_cache true and use_get_http false.
            return GetAllNoCacheWithResync(urls, true, false);
        }

        public static FetchResult[] GetAllNoCacheWithFlag(List<string> urls, bool allow_cache) {
            return GetAllNoCacheWithResync(urls, allow_cache, false);
        }

        /// <summary>
        /// Cyclic requests procedure with re-synchronization
        /// </summary>
        /// <param name="urls">List of request URL</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult[] GetAllNoCacheWithResync(List<string> urls, bool allow_cache, bool use_get_http) {
            return GetAllNoCacheWithProxy(urls, allow_cache, use_get_http, null);
        }

        public static FetchResult[] GetAllNoCacheWithProxy(List<string> urls, bool allow_cache, bool use_get_http, System.Net.WebProxy proxy) {
            // Uses the same block splitting as GetAllBatchedCore, including re-reading the batch
            // size on each step, but hands blocks to FetchResyncBlock with no delay between
            // starts.
            List<FetchResult> res = new List<FetchResult>();
            List<string> block = new List<string>();
            block.Clear();

            for (int i = 0; i < urls.Count; i += GetBatchSize()) {
                block.Clear();
                int block_size = GetBatchSize();
                if (i + block_size >= urls.Count)
                    block_size = urls.Count - i;

                if (block_size > 0)
                    block.AddRange(urls.GetRange(i, block_size));

                // A block that throws contributes its partial results plus one error result, and
                // the loop then moves on to the next block.
                res.AddRange(FetchResyncBlock(block, allow_cache, use_get_http, proxy));
            }

            return res.ToArray();
        }

        private static FetchResult[] FetchResyncBlock(List<string> urls, bool allow_cache, bool use_get_http, System.Net.WebProxy proxy) {
            List<FetchResult> res = new List<FetchResult>();
            try {
                // Bound to GetBytes on one client for the whole block; every request in the block
                // is started before any result is awaited.
                ResyncFetch resync_async = new ResyncFetch(inet.GetBytes);
                System.Collections.ArrayList async_list = new System.Collections.ArrayList();

                foreach (string url in urls) {
                    async_list.Add(resync_async.BeginInvoke(url, allow_cache, use_get_http, proxy, null, null));
                }
                // Results come back in start order; an exception from any call ends collection for
                // this block at that point.
                foreach (IAsyncResult ar in async_list)
                    res.Add(resync_async.EndInvoke(ar));

                return res.ToArray();
            }
            catch (Exception e) {
                // The array returned from the catch ends with a FetchResult built from the
                // exception, after whatever results were already collected.
                res.Add(new FetchResult(e));
                return res.ToArray();
            }
        }

        /// <summary>
        /// HTTP POST request procedure.
        /// </summary>
        /// <param name="url">URL request</param>
        /// <param name="data">request binary data</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult PostData(string url, byte[] data) {
            // Defaults the content type to form-urlencoded; no headers are added on this path,
            // unlike PostRawBody.
            return PostDataWithType(url, data, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// HTTP POST request procedure.
        /// </summary>
        /// <param name="url">URL request</param>
        /// <param name="data">request binary data</param>
        /// <param name="contentType">Content-type for POST method </param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult PostDataWithType(string url, byte[] data, string contentType) {
            return PostDataWithHeaders(url, data, contentType, null);
        }

        /// <summary>
        /// HTTP POST request procedure.
        /// </summary>
        /// <param name="url">URL request</param>
        /// <param name="data">request binary data</param>
        /// <param name="contentType">Content-type for POST method </param>
        /// <param name="additional_headers">additional request headers</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult PostDataWithHeaders(string url, byte[] data, string contentType, string[] additional_headers) {
            return PostDataToNetwork(url, data, contentType, additional_headers, null);
        }

        /// <summary>
        /// HTTP POST request procedure.
        /// </summary>
        /// <param name="url">URL request</param>
        /// <param name="data">request binary data</param>
        /// <param name="contentType">Content-type for POST method </param>
        /// <param name="additional_headers">additional request headers</param>
        /// <param name="proxy">Прокси для запросов</param>
        /// <returns>Service encoding response structure</returns>
        public static FetchResult PostDataToNetwork(string url, byte[] data, string contentType, string[] additional_headers, System.Net.WebProxy proxy) {
            // Every byte-array POST, including those built by PostRawBody, reaches the client's
            // PostData through this method.
            return inet.PostData(url, data, contentType, additional_headers, proxy);
        }

        internal static FetchResult PostForm(string url, NameValueCollection collection) {
            // Values are URL-encoded and an empty contentType means no extra Content-Type header
            // is added later in PostRawBody.
            return PostFormToUrl(url, collection, true, string.Empty);
        }

        internal static FetchResult PostFormWithBody(string url, NameValueCollection collection, string contentType) {
            return PostFormToUrl(url, collection, true, contentType);
        }

        internal static FetchResult PostFormToUri(string url, NameValueCollection collection, bool encode) {
            // new Uri throws UriFormatException for a string that is not an absolute URI, before
            // anything is sent.
            return PostFormUriNoProxy(new Uri(url), collection, encode, string.Empty);
        }

        internal static FetchResult PostFormToUrl(string url, NameValueCollection collection, bool encode, string contentType) {
            return PostFormCore(new Uri(url), collection, encode, contentType, null);
        }

        internal static FetchResult PostFormWithProxy(string url, NameValueCollection collection, bool encode, string contentType, System.Net.WebProxy proxy) {
            return PostFormCore(new Uri(url), collection, encode, contentType, proxy);
        }

        internal static FetchResult PostFormUriNoProxy(Uri url, NameValueCollection collection, bool encode, string contentType) {
            return PostFormCore(url, collection, encode, contentType, null);
        }

        internal static FetchResult PostFormCore(Uri url, NameValueCollection collection, bool encode, string contentType, System.Net.WebProxy proxy) {
            // The NameValueCollection indexer joins repeated values with commas, so a key sent
            // twice as 1 and 2 becomes the single value "1,2". A null key in the collection makes
            // the dictionary assignment throw.
            Dictionary<string, string> c = new Dictionary<string, string>();
            foreach (string key in collection.AllKeys)
                c[key] = collection[key];
            // The target URL is also passed as the referer, and no caller headers are added.
            return BuildAndPostForm(url, c, new List<string>(), url, encode, contentType, proxy);
        }

        internal static FetchResult PostFormWithHeaders(string url, NameValueCollection data_obj, List<string> headers) {
            return PostFormUrlWithHeaders(url, data_obj, headers, null);
        }

        internal static FetchResult PostFormUriWithHeaders(Uri url, NameValueCollection data_obj, List<string> headers) {
            return PostFormUriWithProxy(url, data_obj, headers, null);
        }

        internal static FetchResult PostFormUriWithProxy(Uri url, NameValueCollection data_obj, List<string> headers, System.Net.WebProxy proxy) {
            Dictionary<string, string> c = new Dictionary<string, string>();
            foreach (string key in data_obj.AllKeys)
                c[key] = data_obj[key];
            // Always URL-encodes values and leaves contentType empty; the target URL doubles as
            // the referer.
            return BuildAndPostForm(url, c, headers, url, true, string.Empty, proxy);
        }

        internal static FetchResult PostText(string url, string data, string postContentType, List<string> headers) {
            return PostTextWithProxy(url, data, postContentType, headers, null);
        }

        internal static FetchResult PostTextWithProxy(string url, string data, string postContentType, List<string> headers, System.Net.WebProxy proxy) {
            // The body is always UTF-8 whatever postContentType says. An empty postContentType is
            // replaced with form-urlencoded in PostRawBody, and string.Empty as contentType adds
            // no Content-Type header.
            Byte[] senddata = Encoding.UTF8.GetBytes(data);
            return PostRawBody(new Uri(url), senddata, headers, new Uri(url), postContentType, string.Empty, proxy);
        }

        internal static FetchResult PostFormUrlWithHeaders(string url, NameValueCollection data_obj, List<string> headers, System.Net.WebProxy proxy) {
            Dictionary<string, string> c = new Dictionary<string, string>();
            foreach (string key in data_obj.AllKeys)
                c[key] = data_obj[key];
            // The URL string is parsed twice, once as target and once as referer, so both Uris are
            // equal.
            return BuildAndPostForm(new Uri(url), c, headers, new Uri(url), true, string.Empty, proxy);
        }

        internal static FetchResult PostFormWithContentType(string url, NameValueCollection collection, bool encode, string contentType, string referer) {
            return PostFormToUriWithContentType(url, collection, encode, contentType, referer, null);
        }

        internal static FetchResult PostFormToUriWithContentType(string url, NameValueCollection collection, bool encode, string contentType, string referer, System.Net.WebProxy proxy) {
            Dictionary<string, string> c = new Dictionary<string, string>();
            foreach (string key in collection.AllKeys)
                c[key] = collection[key];
            // The referer string is parsed as an absolute Uri, so an empty or relative referer
            // throws before the request is built.
            return BuildAndPostForm(new Uri(url), c, new List<string>(), new Uri(referer), encode, contentType, proxy);
        }

        internal static FetchResult PostFormUriWithReferer(Uri url, NameValueCollection collection, bool encode, string contentType, Uri referer, System.Net.WebProxy proxy) {
            Dictionary<string, string> c = new Dictionary<string, string>();
            foreach (string key in collection.AllKeys)
                c[key] = collection[key];
            return BuildAndPostForm(url, c, new List<string>(), referer, encode, contentType, proxy);
        }

        internal static FetchResult BuildAndPostForm(Uri url, Dictionary<string, string> nameValue, List<string> headers, Uri referer, bool encode, string contentType, System.Net.WebProxy proxy) {

            string sendhex = string.Empty;
            // A null or empty dictionary leaves the body empty, which posts zero bytes with
            // Content-Length 0.
            if (nameValue != null && nameValue.Count > 0) {

                string item;
                foreach (KeyValuePair<string, string> posting in nameValue) {
                    item = posting.Value;
                    // Only values are encoded, never keys. With encode on, {a:"x y", b:"1"} gives
                    // "a=x+y&b=1"; with it off, raw values are concatenated as they are.
                    if (encode) item = System.Web.HttpUtility.UrlEncode(item);
                    // The first pair always makes the body non-empty because it contains at least
                    // "=", so every later pair is prefixed with "&". Dictionary enumeration order
                    // decides the order of pairs.
                    if (!string.IsNullOrEmpty(sendhex))
                        sendhex += "&" + posting.Key + "=" + item;
                    else
                        sendhex = posting.Key + "=" + item;
                }
            }
            {
                Byte[] senddata = Encoding.UTF8.GetBytes(sendhex);
                // postContentType is fixed to form-urlencoded here, while the caller's contentType
                // becomes an extra Content-Type header inside PostRawBody when it is non-empty.
                return PostRawBody(url, senddata, headers, referer, "application/x-www-form-urlencoded", contentType, proxy);
            }
        }

        internal static FetchResult PostRawBody(Uri url, Byte[] senddata, List<string> headers, Uri referer, string postContentType, string contentType, System.Net.WebProxy proxy) {
            // Null or empty postContentType falls back to form-urlencoded before it is passed to
            // PostData.
            if (string.IsNullOrEmpty(postContentType)) postContentType = "application/x-www-form-urlencoded";
            List<string> additionalheaders = new List<string>();
            // Without a referer, the target URL's absolute form is sent as the Referer header.
            if (referer != null)
                additionalheaders.Add("Referer: " + referer.AbsoluteUri);
            else
                additionalheaders.Add("Referer: " + url.AbsoluteUri);
            additionalheaders.Add("Host: " + url.Host);
            // The length is the byte count of the encoded body, not the character count of the
            // original string.
            additionalheaders.Add("Content-Length: " + senddata.Length);
            additionalheaders.Add("Cache-Control: no-cache");
            // Stays true only while no caller header contains the exact substring "Accept: ".
            // "Accept: text/html" turns it off, while "Accept-Language: en" does not because it
            // lacks "Accept: ".
            bool acceptPresent = true;
            if (headers != null) {
                foreach (string item in headers)
                    acceptPresent = acceptPresent && !item.Contains("Accept: ");
            }
            if (acceptPresent)
                additionalheaders.Add("Accept: */*");
            if (!string.IsNullOrEmpty(contentType))
                additionalheaders.Add("Content-Type: " + contentType);
            // Caller headers are appended after the generated ones, so any header a caller
            // repeats, such as Referer, appears twice in the list passed on.
            if (headers != null && headers.Count > 0)
                additionalheaders.AddRange(headers);

            return PostDataToNetwork(url.AbsoluteUri, senddata, postContentType, additionalheaders.ToArray(), proxy);
        }

        internal static FetchResult PostStringBody(string url, string data, string content_type) {
            return PostStringBodyWithUri(new Uri(url), data, content_type, null);
        }

        internal static FetchResult PostStringBodyWithUri(Uri url, string data, string content_type, System.Net.WebProxy proxy) {
            // The replacement matters for null: Encoding.GetBytes throws ArgumentNullException on
            // a null string, while "" gives an empty body.
            if (string.IsNullOrEmpty(data)) data = "";
            Byte[] senddata = Encoding.UTF8.GetBytes(data);
            // No caller headers and no referer are passed, so the target URL is sent as Referer.
            return PostRawBody(url, senddata, null, null, "application/x-www-form-urlencoded", content_type, proxy);
        }

        internal static FetchResult PostStringWithHeaders(string url, string data, List<string> headers, System.Net.WebProxy proxy) {
            return PostStringWithUri(new Uri(url), data, headers, proxy);
        }

        internal static FetchResult PostStringWithUri(Uri url, string data, List<string> headers, System.Net.WebProxy proxy) {
            if (string.IsNullOrEmpty(data)) data = "";
            Byte[] senddata = Encoding.UTF8.GetBytes(data);
            // Posts with no extra Content-Type header because contentType is string.Empty.
            return PostRawBody(url, senddata, headers, null, "application/x-www-form-urlencoded", string.Empty, proxy);
        }

        internal static FetchResult PostStringWithReferer(Uri url, string data, Uri referer, string contentType, System.Net.WebProxy proxy) {
            if (string.IsNullOrEmpty(data)) data = "";
            Byte[] senddata = Encoding.UTF8.GetBytes(data);
            return PostRawBody(url, senddata, null, referer, "application/x-www-form-urlencoded", contentType, proxy);
        }

        public static FetchResult[] PostBatchAscii(List<string> urls, List<string> posts, int resync) {
            // Encoding.ASCII replaces any character outside ASCII with '?', so non-ASCII post text
            // is changed before it is sent.
            return PostBatchWithEncoding(urls, posts, "application/x-www-form-urlencoded", Encoding.ASCII, null, resync);
        }

        public static FetchResult[] PostBatchWithEncoding(List<string> urls, List<string> posts, string contentType, Encoding enc, string[] headers, int resync) {
            return PostBatchAsync(urls, posts, contentType, enc, headers, null, resync);
        }

        /// <summary>
        /// Unlike the GET batch loops, every post starts at once with no batch-size splitting.
        /// posts drives the loop, so urls must have at least as many entries as posts; extra URLs
        /// are ignored.
        /// </summary>
        public static FetchResult[] PostBatchAsync(List<string> urls, List<string> posts, string contentType, Encoding enc, string[] headers, System.Net.WebProxy proxy, int resync) {
            List<FetchResult> res = new List<FetchResult>();
            try {
                // Bound to PostData on one client for the whole batch; the same headers array and
                // proxy are sent with every post.
                PostFetch post_async = new PostFetch(inet.PostData);
                System.Collections.ArrayList async_list = new System.Collections.ArrayList();

                for (int i = 0; i < posts.Count; i++) {
                    // Each post string is converted with the given encoding at start time, so a
                    // null entry throws and ends the batch through the catch below.
                    Byte[] data = enc.GetBytes(posts[i]);
                    async_list.Add(post_async.BeginInvoke(urls[i], data, contentType, headers, proxy, null, null));
                    // The sleep follows each start, including the last, so the batch takes at
                    // least posts.Count*resync milliseconds before results are collected.
                    if (resync != 0)
                        System.Threading.Thread.Sleep(resync);
                }
                // Waits for each call in start order, so result i belongs to posts[i] unless an
                // exception stops the loop early.
                foreach (IAsyncResult ar in async_list)
                    res.Add(post_async.EndInvoke(ar));
                return res.ToArray();
            }
            catch (Exception e) {
                // The returned array may be shorter than posts, with the error result last.
                res.Add(new FetchResult(e));
                return res.ToArray();
            }
        }

        public static string GetCookieValue(string server) {
            // The result is the client's cookie header for the given server.
            return inet.GetCookieHeader(server);
        }

        public static void SetCookie(string uri, string valuecookie) {
            inet.SetCookieHeader(uri, valuecookie);
        }

        public static CookieCollection GetCookies(Uri uri) {
            return inet.GetCookies(uri);
        }

        /// <summary>
        /// Hands back the client's container itself, as the client returns it, without making a
        /// copy here.
        /// </summary>
        public static CookieContainer GetCookieContainer() {
            return inet.GetCookieContainer();
        }

        /// <summary>
        /// Despite the name, this passes key and value to the client's SetCookie and returns its
        /// bool result.
        /// </summary>
        public static bool ClearCookie(string url, string key, string value) {
            return inet.SetCookie(url, key, value);
        }

        /// <summary>
        /// Returns the client's ExpireCookies result for the server name; no cache is checked here.
        /// </summary>
        public static bool IsCacheEnabled(string servername) {
            return inet.ExpireCookies(servername);
        }

        /// <summary>
        /// Forwards to the client's ExpireCookiesForHost and returns its result unchanged.
        /// </summary>
        public static bool IsCacheValid(string server) {
            return inet.ExpireCookiesForHost(server);
        }

        /// <summary>
        /// The argument is passed as is to the client's IsCookieSharingEnabled, and its result is
        /// returned.
        /// </summary>
        public static bool IsCacheExpired(string email) {
            return inet.IsCookieSharingEnabled(email);
        }

        public static bool IsCacheStale(string url) {
            return inet.IsCookieStoreEnabled(url);
        }

        /// <summary>
        /// Matches the signature of the client's GetText so FetchBlock can call it through
        /// BeginInvoke and EndInvoke.
        /// </summary>
        internal delegate FetchResult CachedFetch(string url, bool allowCache, bool resyncRequest, string[] headers, Encoding encoding, System.Net.WebProxy proxy);

        /// <summary>
        /// Matches the client's PostData signature for use by PostBatchAsync.
        /// </summary>
        internal delegate FetchResult PostFetch(string url, byte[] data, string contentType, string[] headers, System.Net.WebProxy proxy);

        /// <summary>
        /// Matches the client's GetBytes signature; the second bool is filled with use_get_http by
        /// FetchResyncBlock.
        /// </summary>
        internal delegate FetchResult ResyncFetch(string url, bool allowCache, bool resyncRequest, System.Net.WebProxy proxy);
	}
}
