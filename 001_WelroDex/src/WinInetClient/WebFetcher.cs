/*
 * Fetches web content over WinInet and manages entries in the system cookie and URL cache stores.
 * GetText, GetBytes and PostData each build a fresh WinInetRequest, copy the URI's host, path,
 * port and secure prefix into it, and call Send. They then copy the body, headers, received cookie
 * strings, status code and content type into a FetchResult, and turn any exception into a failed
 * result instead of throwing. The cookie methods pass through to native cookie calls, and
 * GetCookies parses the returned text into a CookieCollection. The cache methods share one path:
 * ClearCacheEntries uses FindCacheEntries to enumerate the cache with a regex filter and
 * DeleteCacheEntry to remove each match, logging through Trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Results;
using WebClients;

namespace WinInetClient
{
    internal partial class WebFetcher : WebClientBase
    {
        /// <summary>
        /// Sends a GET request to the specified URI and retrieves the response as a string.
        /// </summary>
        /// <param name="uri">The complete URI of the resource to request</param>
        /// <param name="useCache">Whether cached content may be used</param>
        /// <param name="followRedirects">Value passed to the request's follow-redirects setting</param>
        /// <param name="headers">Additional request headers, each in "Name: value" form</param>
        /// <param name="encoding">The encoding used to read the response</param>
        /// <param name="proxy">The proxy to use, or null</param>
        /// <returns>A FetchResult object containing the response content and metadata</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FetchResult GetText(string uri, bool useCache, bool followRedirects, string[] headers, Encoding encoding,
            WebProxy proxy)
        {
            // Every failure is caught below and returned as a FetchResult carrying the exception,
            // so callers must check the result rather than catch. This covers a malformed URI
            // rejected by the Uri constructor, a bad header entry and a native failure thrown by
            // Send.
            try
            {
                // Each call gets its own request object, and disposing it at the end of the method
                // frees its memory streams and any native handles Send left open.
                using var context = new WinInetRequest();

                // Parse the URI to extract components
                var uriObj = new Uri(uri);
                context.SetHost(uriObj.Host);
                context.SetPath(uriObj.PathAndQuery);
                context.SetMethod(@"GET");
                // The value given to SetAcceptHeader is stored in the request's _userAgent field,
                // and Send emits it as the User-Agent header unless a User-Agent entry in headers
                // replaces it.
                context.SetAcceptHeader(Localization.StringTable.Get(18618));
                context.SetUseCache(useCache);
                // TLS is chosen by a textual prefix test on the original string, not by
                // uriObj.Scheme, and this choice is separate from the port taken from the URI.
                context.SetSecure(uri.StartsWith(Localization.StringTable.Get(3460)));
                context.SetPort(uriObj.Port);
                context.SetFollowRedirects(followRedirects);
                context.SetProxy(proxy);

                // A null headers array means no extra headers. Each entry must contain a colon,
                // because Send splits it at the first one; an entry without a colon makes
                // Substring throw, which ends in a failed result here.
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        context.GetRequestHeaders().Add(h);
                    }
                }

                // Send the request and get response
                context.Send();

                // Send leaves the response stream at position 0, so the reader decodes the whole
                // body with the caller's encoding; a byte-order mark at the start of the body can
                // still select another encoding, as StreamReader does by default.
                using var reader = new StreamReader(context.GetResponseStream(), encoding);

                // Return the response content and metadata
                var response = new FetchResult(context.GetResponseHeaders(), reader.ReadToEnd());

                // Copy cookies to the result
                foreach (var cookie in context.ReceivedCookies)
                {
                    // ReceivedCookies hands back a snapshot list taken under a lock, so iterating
                    // it here cannot clash with the status callback adding to the live list.
                    response.Cookies.Add(cookie);
                }

                // Copy additional metadata
                response.StatusCode = context.GetStatusCode();
                // If Send could not read the status header, StatusCode carries the request's
                // default of 500.
                response.ContentType = context.GetResponseContentType();

                return response;
            }
            catch (Exception ex)
            {
                // No partial response data comes back with the exception; the result holds only
                // the exception.
                return new FetchResult(ex);
            }
        }

        /// <summary>
        ///     Sends a GET request to the specified URI and retrieves the response as bytes.
        /// </summary>
        /// <param name="uri">The complete URI of the resource to request</param>
        /// <param name="useCache">Whether cached content may be used</param>
        /// <param name="followRedirects">Value passed to the request's follow-redirects setting</param>
        /// <param name="proxy">The proxy to use, or null</param>
        /// <returns>A FetchResult object containing the response content as bytes and metadata</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FetchResult GetBytes(string uri, bool useCache, bool followRedirects,
            WebProxy proxy)
        {
            // Same flow as GetText, except that no extra headers are sent and the body is
            // returned raw, without decoding.
            try
            {
                // Unlike GetText, this request carries no caller headers, so its Referer and
                // User-Agent come from the defaults Send applies.
                using var context = new WinInetRequest();

                // Parse the URI to extract components
                var uriObj = new Uri(uri);
                context.SetHost(uriObj.Host);
                context.SetPath(uriObj.PathAndQuery);
                context.SetMethod(@"GET");
                context.SetAcceptHeader(Localization.StringTable.Get(18618));
                // The order of these setters does not matter: Send reads all of them only when it
                // builds the request flags.
                context.SetSecure(uri.StartsWith(Localization.StringTable.Get(3460)));
                context.SetUseCache(useCache);
                context.SetPort(uriObj.Port);
                context.SetFollowRedirects(followRedirects);
                context.SetProxy(proxy);

                // Send the request and get response
                context.Send();

                // Return the response content as bytes and metadata
                var response =
                    new FetchResult(context.GetResponseHeaders(), context.GetResponseStream().ToArray());

                // Copy cookies to the result
                foreach (var cookie in context.ReceivedCookies)
                {
                    // Cookie strings are copied one by one into the result's own collection.
                    response.Cookies.Add(cookie);
                }

                // Copy additional metadata
                response.StatusCode = context.GetStatusCode();
                response.ContentType = context.GetResponseContentType();

                return response;
            }
            catch (Exception ex)
            {
                // Failures are reported through the result object, just as in GetText.
                return new FetchResult(ex);
            }
        }

        /// <summary>
        /// Sends content as a POST body and returns the raw response bytes in a FetchResult, with
        /// any failure returned as a FetchResult holding the exception. Cache and redirect settings
        /// are not set here, so the request keeps its constructor defaults. Those defaults allow
        /// the cache and leave follow-redirects false, which makes Send add the no-redirect flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FetchResult PostData(string uri, byte[] content, string contentType, string[] headers, WebProxy proxy)
        {
            try
            {
                using var context = new WinInetRequest();
                // Parse the URI to extract components
                var uriObj = new Uri(uri);
                context.SetHost(uriObj.Host);
                context.SetPath(uriObj.PathAndQuery);
                // Send accepts only GET and POST, compared case-insensitively, and throws for any
                // other verb.
                context.SetMethod(@"POST");
                context.SetAcceptHeader(Localization.StringTable.Get(18618));
                context.SetSecure(uri.StartsWith(Localization.StringTable.Get(3460)));
                context.SetPort(uriObj.Port);
                // The body is buffered in the request's memory stream before Send copies it into
                // unmanaged memory. A null content throws here and is returned as a failed result.
                context.GetRequestStream().Write(content, 0, content.Length);
                // A null or empty contentType sends no Content-Type line of its own, and a
                // Content-Type entry in headers replaces this value in Send.
                context.SetRequestContentType(contentType);
                context.SetProxy(proxy);

                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        // Send appends each entry verbatim, followed by its line separator.
                        context.GetRequestHeaders().Add(h);
                    }
                }

                // Send the request and get response
                context.Send();

                // Return the response content as bytes and metadata
                var response =
                    new FetchResult(context.GetResponseHeaders(), context.GetResponseStream().ToArray());

                // Copy cookies to the result
                foreach (var cookie in context.ReceivedCookies)
                {
                    response.Cookies.Add(cookie);
                }

                // Copy additional metadata
                response.StatusCode = context.GetStatusCode();
                response.ContentType = context.GetResponseContentType();

                return response;
            }
            catch (Exception ex)
            {
                return new FetchResult(ex);
            }
        }

        /// <summary>
        /// Returns whatever the native cookie-header call yields for uri, passing a zero handle; no
        /// parsing or error handling happens here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCookieHeader(string uri)
        {
            return NativeMethods.InternetGetCookieHeader(IntPtr.Zero, uri);
        }

        /// <summary>
        /// Writes cookieData for url through the native cookie-header setter, passing a zero handle
        /// and discarding any result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCookieHeader(string url, string cookieData)
        {
            NativeMethods.InternetSetCookieHeader(IntPtr.Zero, url, cookieData);
        }

        /// <summary>
        /// Reads the cookie string stored for url with flag 0x2000, the same flag SetCookie uses
        /// for its HttpOnly retry, and turns it into a CookieCollection. A failure, an empty store
        /// or a size hint of zero yields an empty collection rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CookieCollection GetCookies(Uri url)
        {
            // 256 is a first guess; when the call fails, the size written back through the ref
            // argument is used for the retry.
            var bufferSize = 256;
            var cookieBuffer = new StringBuilder(bufferSize);
            var urlString = url.ToString();

            // First attempt to get the cookies
            if (!NativeMethods.GetCookiesTC(urlString, null, cookieBuffer, ref bufferSize, 0x2000, IntPtr.Zero))
            {
                // A non-positive size after the failed call leaves nothing to retry with, so an
                // empty collection is returned.
                if (bufferSize <= 0)
                    return new CookieCollection();

                // Expand the buffer and retry
                cookieBuffer = new StringBuilder(bufferSize);
                // This is the second and last attempt, made with the reported size; a second
                // failure also gives an empty collection.
                if (!NativeMethods.GetCookiesTC(urlString, null, cookieBuffer, ref bufferSize, 0x2000, IntPtr.Zero))
                    return new CookieCollection();
            }

            // Convert the cookie string to CookieCollection
            if (cookieBuffer.Length > 0)
            {
                // Math.Max(300, 100) is 300, so the container holds up to 300 cookies, 100 per
                // domain, each at most 20480 bytes.
                var cookieContainer = new CookieContainer(Math.Max(300, 100), 100, 20480);
                // SetCookies splits on commas, so semicolons are turned into commas first: "a=1;
                // b=2" becomes "a=1, b=2" and yields two cookies for url.
                cookieContainer.SetCookies(url, cookieBuffer.ToString().Replace(';', ','));
                return cookieContainer.GetCookies(url);
            }

            return new CookieCollection();
        }

        /// <summary>
        /// The system store keeps this client's cookies, so the container is a new, empty one.
        /// </summary>
        public CookieContainer GetCookieContainer()
        {
            return new CookieContainer();
        }

        /// <summary>
        /// Sets a cookie for a specified URL in the system cookie store
        /// </summary>
        /// <param name="urlString">The URL to set the cookie for</param>
        /// <param name="cookieName">Name of the cookie</param>
        /// <param name="cookieValue">Value to set for the cookie</param>
        /// <returns>True if the cookie was set successfully; otherwise, false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetCookie(string urlString, string cookieName, string cookieValue)
        {
            // Method 1: Try the plain InternetSetCookie first
            bool retVal = NativeMethods.InternetSetCookie(urlString, cookieName, cookieValue);

            // Method 2: If first method fails, retry with the HttpOnly flag
            if (!retVal)
            {
                retVal = NativeMethods.InternetSetCookieA(urlString, cookieName, cookieValue, 0x2000u,
                    IntPtr.Zero);
            }

            return retVal;
        }

        /// <summary>
        /// Deletes URL cache entries whose source URL matches the regex Cache.*.*.{path} and labels
        /// the log lines with the agent text Firefox. path is inserted unescaped, so its regex
        /// characters act as pattern syntax; for path "a.b" the dot matches any character. Returns
        /// false if any deletion failed or enumeration threw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExpireCookies(string path)
        {
            var success = ClearCacheEntries($"Cache.*.*.{path}", "Firefox");

            return success;
        }

        /// <summary>
        /// Works like ExpireCookies, except that path is used as the whole regex without a prefix
        /// and the log lines name Internet Explorer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExpireCookiesForHost(string path)
        {
            var success = ClearCacheEntries(path, "Internet Explorer");

            return success;
        }

        /// <summary>
        /// Deletes every file under the user's InternetCache folder, at any depth, whose name
        /// matches the file-system wildcard path. It logs and returns false on the first file that
        /// cannot be deleted, leaving the later files in place. Directories the search cannot read
        /// are skipped silently and do not cause false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCookieSharingEnabled(string path)
        {
            try
            {
                // Get the Internet cache directory path
                var cacheDir = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                // Find all matching files in this directory and its subdirectories
                var cookieFiles = GetCookieFilesRecursive(cacheDir, path);

                // Delete each file
                foreach (var cookieFile in cookieFiles)
                {
                    // File.Delete does nothing for a file that is already gone, but throws for
                    // locked or read-only files, and that ends the loop.
                    File.Delete(cookieFile);
                }
            }
            catch (Exception e)
            {
                Trace("Error clearing all cookies: " + e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the list depth-first, so a directory's own matches come before those of its
        /// subdirectories.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<string> GetCookieFilesRecursive(string directory, string searchPattern)
        {
            var files = new List<string>();

            try
            {
                // Add files in current directory
                files.AddRange(Directory.GetFiles(directory, searchPattern, SearchOption.TopDirectoryOnly));

                // Recursively search subdirectories
                var subdirs = Directory.GetDirectories(directory);
                foreach (var subdir in subdirs)
                {
                    files.AddRange(GetCookieFilesRecursive(subdir, searchPattern));
                }
            }
            catch
            {
                // Silently handle exceptions (e.g., access denied to certain directories)
            }

            // Returns whatever was gathered before an exception. If GetFiles throws, the directory
            // adds nothing; if GetDirectories throws, its own matches are kept and its
            // subdirectories skipped. A failing subdirectory is handled inside its own recursive
            // call.
            return files;
        }

        /// <summary>
        /// Runs two native cache calls in order, and the second, which commits a cache entry for
        /// uri, is attempted only after the first succeeds. Returns true only when both succeed.
        /// Each step reads the last Win32 error right after its own call, so the trace reports that
        /// call's code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCookieStoreEnabled(string uri)
        {
            uint entryBufSize;

            var operationAccepted = NativeMethods.ExecuteUrlCacheOperationW(out entryBufSize, 0);
            var error = Marshal.GetLastWin32Error();

            if (operationAccepted)
            {
                if (string.IsNullOrEmpty(uri) || !Uri.TryCreate(uri, UriKind.Absolute, out var uriResult) ||
                    uriResult.IsFile || uriResult.IsLoopback || uriResult.IsUnc)
                {
                    uri = Support.DefaultValues.SpecialUris.Blank;
                }

                operationAccepted = NativeMethods.CommitUrlCacheEntryBinaryBlob(uri, 1, 0);
                error = Marshal.GetLastWin32Error();

                // Report back status
                Trace($"URI '{uri}' cleared : {operationAccepted} - LastError:  {error}");
                if (operationAccepted)
                {
                    return true;
                }
            }
            else
            {
                // The first call failed, so the second is skipped; false is returned after logging
                // the reported buffer size and error.
                Trace(
                    $"  - Action not invoked ({operationAccepted}) - Expected buffer size:  {entryBufSize} - LastError:  {error}");
            }

            return false;
        }

        /// <summary>
        /// Every log line from this class gets the same string-table prefix and goes to the shared
        /// logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Trace(string message)
        {
            Diagnostics2.Logger.Write2(Localization.StringTable.Get(18990) + message);
        }

        /// <summary>
        /// Finds cache entries whose source URL matches urlPattern and deletes each one, using
        /// agent only in log text. success starts true and turns false when a deletion throws, when
        /// an entry's file still exists afterward, or when the search itself throws. Entries
        /// missing a source URL or file path are only logged and do not affect the result, and an
        /// empty match list returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ClearCacheEntries(string urlPattern, string agent)
        {
            var success = true;

            try
            {
                var entries = FindCacheEntries(urlPattern);

                if (entries.Count > 0)
                {
                    foreach (var entry in entries)
                    {
                        // Both values are needed: the source URL for the delete call and the file
                        // path for the existence check afterward.
                        if (string.IsNullOrEmpty(entry.CacheEntryInfoSource) ||
                            string.IsNullOrEmpty(entry.CacheEntryInfoSourceFilePath))
                        {
                            Trace(@"The cached content for the " + agent + @" cache item at " +
                                  entry.CacheEntryInfoSource + @" with file path " +
                                  entry.CacheEntryInfoSourceFilePath);
                        }

                        else
                        {
                            Trace(@"Cleaning the cached content for the " + agent + @" cache item at " +
                                  entry.CacheEntryInfoSource + @" with file path " +
                                  entry.CacheEntryInfoSourceFilePath);
                            try
                            {
                                // DeleteCacheEntry throws instead of returning false, so each
                                // failure is caught here and logged, and the loop moves on to the
                                // next entry.
                                DeleteCacheEntry(entry.CacheEntryInfoSource);
                            }
                            catch (Exception xM)
                            {
                                success = false;
                                Trace(@"Failed to follow the API link to delete the cached content items for " +
                                      agent +
                                      @" cache item at " + entry.CacheEntryInfoSourceFilePath +
                                      @". Exception received:  " +
                                      xM.Message);
                            }

                            try
                            {
                                // A file still on disk after the delete call counts as a failure
                                // even if the call itself succeeded; errors from File.Exists are
                                // ignored.
                                if (string.IsNullOrEmpty(entry.CacheEntryInfoSourceFilePath) == false &&
                                    File.Exists(entry.CacheEntryInfoSourceFilePath))
                                {
                                    success = false;
                                    Trace(@"Failed to remove the cached content with the file path of " +
                                          entry.CacheEntryInfoSourceFilePath);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when FindCacheEntries throws, such as its ApplicationException for an
                // invalid regex; in that case no entries are deleted.
                success = false;
                Trace(@"Failed to clear the cached content entry at " + agent + @". API Error, " +
                      e.Message);
            }

            return success;
        }

        /// <summary>
        /// Walks the URL cache with the first/next/close enumeration calls and returns the entries
        /// whose source URL matches urlPattern as a case-insensitive regex. Each native call is
        /// made first with no buffer to learn the needed size, then repeated with a fresh buffer
        /// whose first 32 bits hold the structure size. The buffer is freed after each entry is
        /// copied out, and the finally block closes the handle and frees any buffer still held.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<NativeMethods.CacheEntry> FindCacheEntries(string urlPattern)
        {
            var entries =
                new List<NativeMethods.CacheEntry>();
            var hEnum = IntPtr.Zero;
            uint buffSize = 0;
            var entrySource = IntPtr.Zero;
            // With a zero buffer and size 0 this call fails and reports the needed size in
            // buffSize.
            hEnum = NativeMethods.FindFirstUrlCacheEntrySource(null, entrySource, ref buffSize);

            try
            {
                if (hEnum == IntPtr.Zero)
                {
                    var lastWin32Error = Marshal.GetLastWin32Error();
                    // Error 122 means buffSize now holds the required size, so a buffer of that
                    // size is allocated and the call is repeated.
                    if (lastWin32Error == 122)
                    {
                        entrySource = Marshal.AllocHGlobal((int)buffSize);
                        // The structure's first field carries its own size, so it is written
                        // before the buffer is passed in.
                        Marshal.WriteInt32(entrySource, NativeMethods.CacheEntry.StructSize);
                        hEnum = NativeMethods.FindFirstUrlCacheEntrySource(null, entrySource, ref buffSize);
                    }
                    else
                    {
                        if (lastWin32Error == 2)
                        {
                            /* no cache entries found*/
                            return entries;
                        }

                        if (lastWin32Error == 259)
                        {
                            /* out of cache entries*/
                            return entries;
                        }
                    }
                }

                // Covers both a failed retry and an error code from the first call that none of
                // the checks above handled.
                if (hEnum == IntPtr.Zero)
                {
                    // no cache entries found
                    return entries;
                }

                Trace(@"Searching for cached entries that match:  " + urlPattern);
                var traceLog = default(bool);
                // When the LoggingEnabled setting is true, every entry examined is traced, not
                // only the matches; the setting defaults to false.
                traceLog = AppConfig.Settings.BooleanItem(@"LoggingEnabled", false);

                var entryInfo =
                    (NativeMethods.CacheEntry)Marshal.PtrToStructure(entrySource,
                        typeof(NativeMethods.CacheEntry));

                try
                {
                    if (traceLog) Trace($"Checking {entryInfo.CacheEntryInfoSource}");

                    if (Regex.IsMatch(entryInfo.CacheEntryInfoSource, urlPattern, RegexOptions.IgnoreCase))
                    {
                        entries.Add(entryInfo);
                    }
                }
                catch (ArgumentException ex)
                {
                    // An invalid pattern surfaces as ArgumentException on the first match attempt
                    // and is rethrown as ApplicationException, which ClearCacheEntries catches;
                    // the finally block still closes the handle.
                    throw new ApplicationException(@"Invalid regular expression pattern provided:  " + ex.Message);
                }

                // Freeing the buffer and resetting buffSize to 0 makes the next FindNext call
                // start again with the sizing step.
                if (entrySource != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(entrySource);
                    }
                    catch
                    {
                    }

                    entrySource = IntPtr.Zero;
                    buffSize = 0;
                }

                // The loop is left only by a break on error 2 or 259, or by an exception.
                while (true)
                {
                    var nextResult =
                        NativeMethods.FindNextUrlCacheEntrySource(hEnum, entrySource, ref buffSize);

                    if (!nextResult)
                    {
                        var lastWin32Error = Marshal.GetLastWin32Error();
                        // This is the same sizing retry as for the first entry: allocate buffSize
                        // bytes, store the structure size, and call again.
                        if (lastWin32Error == 122)
                        {
                            entrySource = Marshal.AllocHGlobal((int)buffSize);
                            Marshal.WriteInt32(entrySource, NativeMethods.CacheEntry.StructSize);
                            nextResult = NativeMethods.FindNextUrlCacheEntrySource(hEnum, entrySource, ref buffSize);
                        }
                        else
                        {
                            if (lastWin32Error == 2)
                            {
                                /* no cache entries found*/
                                break;
                            }

                            if (lastWin32Error == 259)
                            {
                                /* out of cache entries*/
                                break;
                            }
                        }
                    }

                    // Only a successful call, on the first try or the retry, produces an entry to
                    // test. A failed retry falls through to the cleanup below, and the loop calls
                    // FindNext again.
                    if (nextResult)
                    {
                        entryInfo = (NativeMethods.CacheEntry)Marshal.PtrToStructure(entrySource,
                            typeof(NativeMethods.CacheEntry));
                        if (traceLog) Trace($"Checking {entryInfo.CacheEntryInfoSource}");
                        if (Regex.IsMatch(entryInfo.CacheEntryInfoSource, urlPattern, RegexOptions.IgnoreCase))
                        {
                            entries.Add(entryInfo);
                        }
                    }

                    if (entrySource != IntPtr.Zero)
                    {
                        try
                        {
                            Marshal.FreeHGlobal(entrySource);
                        }
                        catch
                        {
                        }

                        entrySource = IntPtr.Zero;
                        buffSize = 0;
                    }
                }
            }
            finally
            {
                // This runs on every exit, including the early returns and exceptions, so the
                // enumeration handle is closed and any remaining buffer is freed.
                if (hEnum != IntPtr.Zero)
                {
                    NativeMethods.FindCloseUrlCacheEntrySource(hEnum);
                }

                if (entrySource != IntPtr.Zero)
                {
                    try
                    {
                        Marshal.FreeHGlobal(entrySource);
                    }
                    catch
                    {
                    }
                }
            }

            return entries;
        }

        /// <summary>
        /// Deletes one cache entry and turns failure into an exception: error 5 becomes
        /// UnauthorizedAccessException, and any other error code becomes FileNotFoundException.
        /// ClearCacheEntries passes the entry's source URL as filePath, not its local file path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteCacheEntry(string filePath)
        {
            var success = NativeMethods.DeleteUrlCacheEntry(filePath);

            if (success)
            {
                return;
            }

            var lastErrorCode = Marshal.GetLastWin32Error();

            // Access Denied
            if (lastErrorCode == 5)
            {
                // Access Denied
                throw new UnauthorizedAccessException("DeleteUrlCacheEntry for " + filePath);
            }

            throw new FileNotFoundException("DeleteUrlCacheEntry", filePath);
        }
    }
}
