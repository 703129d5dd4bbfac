/*
 * Performs one HTTP GET or POST through WinInet and keeps its request settings and response data
 * in memory. Callers set host, path, port, verb, secure, cache, redirect, proxy and header values,
 * then call Send. Send opens a session and connection in Activator, opens and sends the request,
 * reads the status code, content type, raw headers and body into fields, then closes the request,
 * connection and session handles. A status callback registered on the session adds strings to a
 * locked list that ReceivedCookies copies out. Dispose frees the memory streams and any native
 * handles still open; the finalizer closes leftover handles if Dispose is never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using App.Cookies;

namespace WinInetClient
{
    internal partial class WebFetcher
    {
        /// <summary>
        /// Holds the settings for one request and its results. The getters and setters are plain
        /// field accessors, and only Send, Activator and the status callback touch native state.
        /// </summary>
        internal class WinInetRequest : IDisposable
        {
            /// <summary>
            /// Send replaces this with a new empty stream each time, so a reference obtained before
            /// Send does not see the new body.
            /// </summary>
            private MemoryStream _responseStream;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MemoryStream GetResponseStream()
            {
                return _responseStream;
            }

            /// <summary>
            /// Created once and never reset; PostData writes the body here before Send, which sends
            /// its whole contents for POST.
            /// </summary>
            private MemoryStream _requestStream;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MemoryStream GetRequestStream()
            {
                return _requestStream;
            }

            private string _hostname;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetHost()
            {
                return _hostname;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetHost(string value)
            {
                _hostname = value;
            }

            private string _pathAndQuery;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetPath()
            {
                return _pathAndQuery;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetPath(string value)
            {
                _pathAndQuery = value;
            }

            private bool _useCache;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetUseCache()
            {
                return _useCache;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetUseCache(bool value)
            {
                _useCache = value;
            }

            private bool _followRedirects;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetFollowRedirects()
            {
                return _followRedirects;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetFollowRedirects(bool value)
            {
                _followRedirects = value;
            }

            private bool _useCookies;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetUseCookies()
            {
                return _useCookies;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetUseCookies(bool value)
            {
                _useCookies = value;
            }

            private bool _secure;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetSecure()
            {
                return _secure;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetSecure(bool value)
            {
                _secure = value;
            }

            private int _portNumber;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetPort()
            {
                return _portNumber;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetPort(int value)
            {
                _portNumber = value;
            }

            private string _verb;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetMethod()
            {
                return _verb;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetMethod(string value)
            {
                _verb = value;
            }

            private string _contentType;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetRequestContentType(string value)
            {
                _contentType = value;
            }

            /// <summary>
            /// This field is emitted as the User-Agent header, but it is set through
            /// SetAcceptHeader and can also be replaced by a User-Agent entry in the request
            /// headers.
            /// </summary>
            private string _userAgent;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetAcceptHeader()
            {
                return _userAgent;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetAcceptHeader(string value)
            {
                _userAgent = value;
            }

            /// <summary>
            /// Empty until Send succeeds; it then holds the raw response headers with the first
            /// line removed, or null if the headers could not be queried.
            /// </summary>
            private string _responseHeaders;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetResponseHeaders()
            {
                return _responseHeaders;
            }

            /// <summary>
            /// Untyped list of strings in "Name: value" form; Send casts each item to string, so
            /// adding anything else makes Send throw.
            /// </summary>
            private ArrayList _requestHeaders;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ArrayList GetRequestHeaders()
            {
                return _requestHeaders;
            }

            /// <summary>
            /// Filled by the WinInet status callback, which can run while Send is in progress, so
            /// every access locks the list itself.
            /// </summary>
            private readonly List<string> _cookies;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public List<string> ReceivedCookies
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Returning a copy lets callers iterate while the callback keeps adding.
                    lock (_cookies)
                    {
                        return new List<string>(_cookies);
                    }
                }
            }

            private bool _useClientCertificate;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetUseClientCertificate()
            {
                return _useClientCertificate;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetUseClientCertificate(bool value)
            {
                _useClientCertificate = value;
            }

            /// <summary>
            ///     SSL Certificate Property
            /// </summary>
            private X509Chain _x509Chain;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public X509Chain GetClientCertificateChain()
            {
                return _x509Chain;
            }

            private int _statusCode;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetStatusCode()
            {
                return _statusCode;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetStatusCode(int value)
            {
                _statusCode = value;
            }

            private string _responseContentType;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetResponseContentType()
            {
                return _responseContentType;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetResponseContentType(string value)
            {
                _responseContentType = value;
            }

            private IntPtr _hInternet;
            private IntPtr _hConnection;
            /// <summary>
            /// Passed as the context value to both InternetConnect and HttpOpenRequest; the
            /// constructor sets it to 1.
            /// </summary>
            private IntPtr _context;
            /// <summary>
            /// Keeps the callback delegate reachable for as long as this object lives, because
            /// WinInet holds only a native pointer to it and cannot call a collected delegate.
            /// </summary>
            private NativeMethods.StatusCallback _statusCallback;
            private bool _disposed;

            /// <summary>
            /// The defaults are port 80, cache and cookies enabled, follow-redirects and secure
            /// false, status 500, and no handles open.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public WinInetRequest()
            {
                // Create objects
                _responseStream = new MemoryStream();
                _requestStream = new MemoryStream();

                // Preferred settings
                _portNumber = 80;
                _useCache = true;
                _useCookies = true;
                _requestHeaders = new ArrayList();
                _cookies = new List<string>();

                // 500 stays as the reported status whenever Send succeeds but the status-code
                // header cannot be read.
                _statusCode = 500;

                // Pointer initializations
                _hInternet = IntPtr.Zero;
                _hConnection = IntPtr.Zero;
                _context = new IntPtr(1);
            }

            private WebProxy _proxy;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WebProxy GetProxy()
            {
                return _proxy;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetProxy(WebProxy value)
            {
                _proxy = value;
            }

            /// <summary>
            /// Performs the whole exchange and throws when the request cannot be opened or sent,
            /// after closing the connection and session; WebFetcher's callers turn that into a
            /// failed FetchResult. A second call to Send reopens everything from scratch.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Send()
            {
                // Reset response data
                _responseStream = new MemoryStream();
                // Headers are reset so a failed Send does not keep the previous response's
                // headers; the status code and content type are not reset.
                _responseHeaders = string.Empty;

                // Activator throws if the connection or proxy setup fails. If InternetOpen itself
                // fails, Activator returns quietly, and the zero connection handle makes
                // HttpOpenRequest below fail.
                Activator(GetSecure());

                uint dwOpenRequestFlags = 0;

                // The request is marked secure only through this flag; Activator opens the
                // connection the same way for both schemes, using the caller's port.
                if (GetSecure())
                {
                    dwOpenRequestFlags |= 0x800000;
                }

                if (!GetFollowRedirects())
                {
                    // When redirects are disabled, flag 0x200000 is set.
                    dwOpenRequestFlags |= 0x200000;
                }

                // Disabling the cache adds two flags, giving 0x80000100 when nothing else is set;
                // with secure and no-redirect as well, the total is 0x80A00100.
                if (!GetUseCache())
                {
                    dwOpenRequestFlags = dwOpenRequestFlags | 0x100 | 0x80000000;
                }

                if (!GetUseCookies())
                {
                    // When cookie handling is disabled, flag 0x80000 is set.
                    dwOpenRequestFlags |= 0x80000;
                }

                string[] rgpszAcceptTypes = null;

                // Accept types are passed as null; the value stored by SetAcceptHeader is sent as
                // User-Agent further down, not as an Accept header.
                var hHttpOpenRequest = NativeMethods.HttpOpenRequest(_hConnection, _verb, _pathAndQuery, null, null,
                    rgpszAcceptTypes, dwOpenRequestFlags, _context);

                if (IntPtr.Zero != hHttpOpenRequest)
                {
                    // Allow redirects from HTTP to HTTPS
                    uint dwSecurityFlags = 0;
                    var dwBuffLen = (uint)Marshal.SizeOf(dwSecurityFlags);

                    // Option 31 is read and written back with 0x4000 added, so the bits already
                    // set are kept; the results of both calls are ignored.
                    NativeMethods.InternetQueryOption(hHttpOpenRequest, 31,
                        ref dwSecurityFlags, ref dwBuffLen);

                    dwSecurityFlags = dwSecurityFlags | 0x4000;

                    NativeMethods.InternetSetOption(hHttpOpenRequest, 31,
                        ref dwSecurityFlags, dwBuffLen);

                    // Referer starts as a string-table default and is replaced by a header entry
                    // whose name is "Referrer", with the double r.
                    var referrer = Localization.StringTable.Get(19642);
                    var requestHeaders = string.Empty;

                    // Build input headers
                    foreach (string header in _requestHeaders)
                    {
                        // Each header is split at its first colon: "X-Id: 7" gives key "X-Id" and
                        // value " 7", which is then trimmed of the characters in
                        // CookieHelpers.WhitespaceChars. A header with no colon makes Substring
                        // throw.
                        int loc = header.IndexOf(':');
                        string key = header.Substring(0, loc);
                        string value = header.Substring(loc + 1).Trim(CookieHelpers.WhitespaceChars);


                        // Names are compared case-insensitively. Content-Type and User-Agent
                        // entries replace the stored values, which are emitted again further down,
                        // and Referrer replaces the Referer default.
                        switch (key.ToLowerInvariant())
                        {
                            case "content-type":
                                _contentType = value;
                                break;
                            case "referrer":
                                referrer = value;
                                break;
                            case "user-agent":
                                _userAgent = value;
                                break;
                        }

                        // Every header, recognized or not, is still appended verbatim, followed by
                        // a string-table separator.
                        requestHeaders += header + Localization.StringTable.Get(3990);
                    }

                    if (!string.IsNullOrEmpty(_contentType))
                    {
                        requestHeaders += @"Content-Type: " + _contentType + Localization.StringTable.Get(3990);
                    }

                    if (!string.IsNullOrEmpty(_userAgent))
                    {
                        requestHeaders += @"User-Agent: " + _userAgent + Localization.StringTable.Get(3990);
                    }

                    // Referer is added last and gets no trailing separator.
                    requestHeaders += @"Referer: " + referrer;

                    // The test is case-sensitive, so only values containing "Safari" or "Chrome"
                    // exactly as written turn option 65 on for this request.
                    if (_userAgent != null && (_userAgent.IndexOf(@"Safari") != -1 ||
                        _userAgent.IndexOf(@"Chrome") != -1))
                    {
                        bool revert = true;
                        NativeMethods.InternetSetOption(hHttpOpenRequest, 65,
                            ref revert, 4);
                    }

                    var nFail = 0;
                    var success = false;

                    // The verb comparison ignores case, so "get" and "post" are accepted. Headers
                    // are sent with their length in characters.
                    if (string.Compare(_verb, @"GET", true) == 0)
                    {
                        success = NativeMethods.HttpSendRequest(hHttpOpenRequest,
                            requestHeaders, requestHeaders.Length,
                            IntPtr.Zero, 0);

                        nFail = Marshal.GetLastWin32Error();
                    }
                    else if (string.Compare(_verb, @"POST", true) == 0)
                    {
                        // The whole request stream is copied to unmanaged memory for the native
                        // send, and the finally block frees that memory even if the send throws.
                        var rgbContent = _requestStream.ToArray();

                        var bufAlloc = Marshal.AllocHGlobal(rgbContent.Length);
                        try
                        {
                            Marshal.Copy(rgbContent, 0, bufAlloc, rgbContent.Length);

                            success = NativeMethods.HttpSendRequest(hHttpOpenRequest, requestHeaders,
                                requestHeaders.Length, bufAlloc, rgbContent.Length);

                            nFail = Marshal.GetLastWin32Error();
                        }
                        finally
                        {
                            Marshal.FreeHGlobal(bufAlloc);
                        }
                    }
                    else
                    {
                        throw new Exception(@"Unexpected HTTP Verb:  ");
                    }

                    if (success)
                    {
                        // The certificate chain is read only when client certificates are enabled
                        // and the request is secure; the native certificate context is then freed.
                        if (GetUseClientCertificate() && GetSecure())
                        {
                            var cert = IntPtr.Zero;
                            var certLen = IntPtr.Size;


                            if (NativeMethods.InternetQueryOption(hHttpOpenRequest, 105,
                                    ref cert, ref certLen))
                            {
                                _x509Chain = new X509Chain(cert);
                                NativeMethods.CertFreeCertificateContext(cert);
                            }
                        }

                        // Info level 19 yields the status as text; for example, "200" becomes 200
                        // through int.Parse, and text that is not a number makes int.Parse throw.
                        var sStatusCode = QueryResponseHeader(hHttpOpenRequest, 19);

                        if (null != sStatusCode)
                        {
                            // Success - we can set the status code
                            _statusCode = int.Parse(sStatusCode);
                        }

                        // Null when the response has no content type or the query fails.
                        _responseContentType = QueryResponseHeader(hHttpOpenRequest, 1);

                        // Save off response headers
                        _responseHeaders = QueryResponseHeader(hHttpOpenRequest, 22);

                        if (null != _responseHeaders)
                        {
                            // Cuts off the first line of the raw header text. If the separator is
                            // found at index 15, Remove deletes the first 17 characters, which
                            // assumes a two-character separator.
                            var headersEnd = _responseHeaders.IndexOf(Localization.StringTable.Get(3990));
                            if (headersEnd != -1)
                            {
                                _responseHeaders = _responseHeaders.Remove(0, headersEnd + 2);
                            }
                        }

                        // The body is read in 256-byte chunks, and each chunk is appended to the
                        // response stream.
                        var buffer = new byte[256];
                        int bufferLength = 256, recieved = 0;
                        var b = true;

                        do
                        {
                            // Read the document into memory
                            b = NativeMethods.InternetReadFile(hHttpOpenRequest, buffer, bufferLength,
                                out recieved);

                            if (b && recieved > 0)
                            {
                                _responseStream.Write(buffer, 0, recieved);
                            }

                            // A failed read stops the loop without an error and keeps whatever was
                            // read so far; a successful read of zero bytes ends it through the
                            // while condition.
                            if (!b)
                            {
                                break;
                            }
                        }
                        while (recieved > 0);
                    }
                    else
                    {
                        // The send failed, so the request, connection and session handles are
                        // closed, and the Win32 error captured right after the send goes into the
                        // message.
                        NativeMethods.InternetCloseHandle(hHttpOpenRequest);

                        CloseResources();

                        throw new Exception(
                            @"HTTP Status Code - In the range 4xx or 5xx - Http Get failure - LastError:  " + nFail);
                    }
                }
                else
                {
                    // The request could not be opened, so the connection and session are closed
                    // before throwing.
                    CloseResources();

                    throw new Exception(@"WinInet HTTP Open Request failed :  ");
                }

                // Rewinding lets callers read the body from the start; ToArray works without it,
                // but GetText's StreamReader needs it.
                _responseStream.Position = 0;
                NativeMethods.InternetCloseHandle(hHttpOpenRequest);
                CloseResources();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void CloseResources()
            {
                NativeMethods.InternetCloseHandle(_hConnection);
                _hConnection = IntPtr.Zero;

                NativeMethods.InternetCloseHandle(_hInternet);
                _hInternet = IntPtr.Zero;
            }

            /// <summary>
            /// Activator registers this on the session, and WinInet calls it for status changes on
            /// its handles; every status other than 110 is ignored. It can run while Send is in
            /// progress, which is why it adds under the same lock that ReceivedCookies uses.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ParseCallbackInformationHandles(IntPtr hInternet, IntPtr dwContext, uint dwInternetStatus,
                IntPtr lpvStatusInformation, uint dwStatusInformationLength)
            {
                // Status 110 is handled by saving the status text as a Unicode string; the length
                // passed is the byte count, so it is halved to give the character count.
                if (dwInternetStatus == 110)
                {
                    // For example, a length of 20 bytes gives a 10-character string.
                    string szCookieName = Marshal.PtrToStringUni(lpvStatusInformation, (int)dwStatusInformationLength / 2);
                    lock (_cookies)
                    {
                        _cookies.Add(szCookieName);
                    }
                }
            }

            /// <summary>
            /// Opens the session with the default user agent and applies the proxy if one is set.
            /// It then registers the status callback, connects to _hostname on _portNumber, and
            /// sets proxy credentials on the connection. If InternetOpen fails, nothing else
            /// happens and no exception is thrown.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void Activator(bool secure)
            {
                // Register the InternetSession object to make a connection

                _hInternet = NativeMethods.InternetOpen(Support.DefaultValues.GetUserAgent(), 0, null, null, 0);

                if (IntPtr.Zero != _hInternet)
                {
                    if (_proxy != null)
                    {
                        var proxyInfo = new NativeMethods.ProxyOptions();
                        proxyInfo.dwAccessType = 3;

                        proxyInfo.lpszProxy = _proxy.Address.GetComponents(UriComponents.HostAndPort,
                            UriFormat.Unescaped);

                        // The bypass list starts with the proxy's own host and port. The
                        // BypassList entries follow, joined with a string-table separator, and "
                        // <local>" is appended when local addresses should bypass the proxy.
                        proxyInfo.lpszProxyBypass = proxyInfo.lpszProxy;

                        if (_proxy.BypassList != null && _proxy.BypassList.Length > 0)
                        {
                            proxyInfo.lpszProxyBypass += Localization.StringTable.Get(760) +
                                                         string.Join(Localization.StringTable.Get(760), _proxy.BypassList);
                        }

                        if (_proxy.BypassProxyOnLocal)
                        {
                            proxyInfo.lpszProxyBypass += @" <local>";
                        }

                        // Now setup the proxy information on the session
                        if (!NativeMethods.InternetSetOption(_hInternet, 38,
                                proxyInfo, Marshal.SizeOf(proxyInfo)))
                        {
                            throw new Exception(@"Unable to configure the HTTP Proxy:  " +
                                                Marshal.GetLastWin32Error());
                        }
                    }

                    // The callback is set on the session handle, so it also covers the connection
                    // and request handles opened from it.
                    _statusCallback = new NativeMethods.StatusCallback(ParseCallbackInformationHandles);

                    NativeMethods.InternetSetStatusCallback(_hInternet, _statusCallback);

                    // Initiate the HTTP connection
                    _hConnection = NativeMethods.InternetConnect(_hInternet, _hostname, (short)_portNumber, null,
                        null, 3 /* INTERNET_SERVICE_HTTP */, 0, _context);

                    // Check for connection failure
                    if (IntPtr.Zero == _hConnection)
                    {
                        // The error is read before InternetCloseHandle so that call cannot
                        // overwrite it; the session is closed and cleared before throwing.
                        var error = Marshal.GetLastWin32Error();

                        NativeMethods.InternetCloseHandle(_hInternet);
                        _hInternet = IntPtr.Zero;

                        throw new Exception(@"Unable to connect via WinInet HTTP Connection:  " + error);
                    }

                    // Check if the proxy requires authentication and setup credentials accordingly
                    if (_proxy?.Credentials != null)
                    {
                        // Only a NetworkCredential is accepted, and any other ICredentials, such
                        // as a CredentialCache, throws; an empty user name or password is simply
                        // not set.
                        var networkCredential = _proxy.Credentials as NetworkCredential;
                        if (networkCredential == null)
                        {
                            throw new Exception("Invalid Credential Provided:  ");
                        }

                        if (!string.IsNullOrEmpty(networkCredential.UserName))
                        {
                            string user = networkCredential.UserName;
                            // The length passed is the string length plus one for the terminator.
                            if (!NativeMethods.InternetSetOption(_hConnection, 43,
                                    user, user.Length + 1))
                            {
                                throw new Exception(@"Unable to configure the HTTP proxy user:  " +
                                                    Marshal.GetLastWin32Error());
                            }
                        }

                        if (!string.IsNullOrEmpty(networkCredential.Password))
                        {
                            string password = networkCredential.Password;
                            if (!NativeMethods.InternetSetOption(_hConnection, 44,
                                    password, password.Length + 1))
                            {
                                throw new Exception(@"Unable to configure the HTTP proxy password:  " +
                                                    Marshal.GetLastWin32Error());
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Reads one header as text with a two-call pattern. The first call, with no buffer,
            /// must fail with error 122 to report the size in bytes, and a buffer of that size is
            /// then filled. Any other outcome of the first call, including success, returns null,
            /// as does a failed second call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static string QueryResponseHeader(IntPtr requestHandle, uint infoLevel)
            {
                var dwBSize = 0;
                var dwIndex = 0;

                var bSuccess = NativeMethods.HttpQueryInfo(requestHandle, infoLevel, null, ref dwBSize, ref dwIndex);

                var err = Marshal.GetLastWin32Error();

                if (bSuccess || 122 != err)
                {
                    return null;
                }

                var lpOutBuffer = new byte[dwBSize];

                dwIndex = 0;

                bSuccess = NativeMethods.HttpQueryInfo(requestHandle, infoLevel, lpOutBuffer, ref dwBSize, ref dwIndex);

                // The last two bytes, one UTF-16 character, are dropped as the terminator: an
                // 8-byte buffer holding "200" and its terminator decodes 6 bytes to "200".
                return !bSuccess ? null : Encoding.Unicode.GetString(lpOutBuffer, 0, lpOutBuffer.Length - 2);
            }

            /// <summary>
            /// Runs only when Dispose was not called; it closes native handles and leaves the
            /// managed streams to the garbage collector.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            ~WinInetRequest()
            {
                ReleaseResources(false);
            }

            /// <summary>
            /// Suppressing finalization after cleanup keeps the finalizer from running this cleanup
            /// again.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                ReleaseResources(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// _disposed makes this idempotent: the first call does the work, and later calls from
            /// Dispose or the finalizer do nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected void ReleaseResources(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Streams are disposed only on the Dispose path, because managed objects
                        // may already be finalized when the finalizer runs.
                        _responseStream.Dispose();
                        _requestStream.Dispose();
                    }

                    // Assure cleanup under all circumstances
                    if (IntPtr.Zero != _hConnection)
                    {
                        // Send sets these handles to zero after closing them, so this mainly
                        // closes handles left open when Activator or Send threw.
                        NativeMethods.InternetCloseHandle(_hConnection);
                        _hConnection = IntPtr.Zero;
                    }

                    if (IntPtr.Zero != _hInternet)
                    {
                        NativeMethods.InternetCloseHandle(_hInternet);
                        _hInternet = IntPtr.Zero;
                    }

                    _disposed = true;
                }
            }
        }
    }
}
