using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WinInetClient
{
    /// <summary>
    /// The wininet and crypt32 entry points of the WinInet client. Windows only: on any other
    /// system the web layer takes the managed client and never calls these.
    /// </summary>
    internal static class NativeMethods
    {
        internal delegate void StatusCallback(IntPtr hInternet, IntPtr dwContext, uint dwInternetStatus, IntPtr lpvStatusInformation, uint dwStatusInformationLength);

        /// <summary>INTERNET_PROXY_INFO.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class ProxyOptions
        {
            public int dwAccessType;
            public string lpszProxy;
            public string lpszProxyBypass;
        }

        /// <summary>The head of INTERNET_CACHE_ENTRY_INFO: its size, the source URL and the local file.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CacheEntry
        {
            public static readonly int StructSize = Marshal.SizeOf(typeof(CacheEntry));

            public int dwStructSize;
            public string CacheEntryInfoSource;
            public string CacheEntryInfoSourceFilePath;
        }

        [DllImport("wininet.dll", EntryPoint = "InternetOpenW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr InternetOpen(string lpszAgent, int dwAccessType, string lpszProxy, string lpszProxyBypass, int dwFlags);

        [DllImport("wininet.dll", EntryPoint = "InternetConnectW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr InternetConnect(IntPtr hInternet, string lpszServerName, short nServerPort, string lpszUserName, string lpszPassword, int dwService, int dwFlags, IntPtr dwContext);

        [DllImport("wininet.dll", EntryPoint = "HttpOpenRequestW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr HttpOpenRequest(IntPtr hConnect, string lpszVerb, string lpszObjectName, string lpszVersion, string lpszReferrer, string[] lplpszAcceptTypes, uint dwFlags, IntPtr dwContext);

        [DllImport("wininet.dll", EntryPoint = "HttpSendRequestW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool HttpSendRequest(IntPtr hRequest, string lpszHeaders, int dwHeadersLength, IntPtr lpOptional, int dwOptionalLength);

        [DllImport("wininet.dll", EntryPoint = "HttpQueryInfoW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool HttpQueryInfo(IntPtr hRequest, uint dwInfoLevel, byte[] lpBuffer, ref int lpdwBufferLength, ref int lpdwIndex);

        [DllImport("wininet.dll", SetLastError = true)]
        internal static extern bool InternetReadFile(IntPtr hFile, byte[] lpBuffer, int dwNumberOfBytesToRead, out int lpdwNumberOfBytesRead);

        [DllImport("wininet.dll", SetLastError = true)]
        internal static extern bool InternetCloseHandle(IntPtr hInternet);

        [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionW", SetLastError = true)]
        internal static extern bool InternetQueryOption(IntPtr hInternet, int dwOption, ref uint lpBuffer, ref uint lpdwBufferLength);

        [DllImport("wininet.dll", EntryPoint = "InternetQueryOptionW", SetLastError = true)]
        internal static extern bool InternetQueryOption(IntPtr hInternet, int dwOption, ref IntPtr lpBuffer, ref int lpdwBufferLength);

        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", SetLastError = true)]
        internal static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref uint lpBuffer, uint dwBufferLength);

        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", SetLastError = true)]
        internal static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref bool lpBuffer, int dwBufferLength);

        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", SetLastError = true)]
        internal static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ProxyOptions lpBuffer, int dwBufferLength);

        [DllImport("wininet.dll", EntryPoint = "InternetSetOptionW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool InternetSetOption(IntPtr hInternet, int dwOption, string lpBuffer, int dwBufferLength);

        [DllImport("wininet.dll", SetLastError = true)]
        internal static extern IntPtr InternetSetStatusCallback(IntPtr hInternet, StatusCallback lpfnInternetCallback);

        [DllImport("wininet.dll", EntryPoint = "InternetGetCookieExW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetCookiesTC(string lpszUrl, string lpszCookieName, StringBuilder lpszCookieData, ref int lpdwSize, int dwFlags, IntPtr lpReserved);

        [DllImport("wininet.dll", EntryPoint = "InternetSetCookieW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool InternetSetCookie(string lpszUrl, string lpszCookieName, string lpszCookieData);

        [DllImport("wininet.dll", EntryPoint = "InternetSetCookieExA", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern bool InternetSetCookieA(string lpszUrl, string lpszCookieName, string lpszCookieData, uint dwFlags, IntPtr dwReserved);

        /// <summary>The cookie header the system store holds for a URL, or an empty string.</summary>
        internal static string InternetGetCookieHeader(IntPtr reserved, string url)
        {
            int size = 4096;
            var data = new StringBuilder(size);
            return GetCookiesTC(url, null, data, ref size, 0, reserved) ? data.ToString() : string.Empty;
        }

        internal static void InternetSetCookieHeader(IntPtr reserved, string url, string cookieData)
        {
            InternetSetCookie(url, null, cookieData);
        }

        [DllImport("wininet.dll", EntryPoint = "FindFirstUrlCacheEntryW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr FindFirstUrlCacheEntrySource(string lpszUrlSearchPattern, IntPtr lpFirstCacheEntryInfo, ref uint lpcbCacheEntryInfo);

        [DllImport("wininet.dll", EntryPoint = "FindNextUrlCacheEntryW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool FindNextUrlCacheEntrySource(IntPtr hEnumHandle, IntPtr lpNextCacheEntryInfo, ref uint lpcbCacheEntryInfo);

        [DllImport("wininet.dll", EntryPoint = "FindCloseUrlCache", SetLastError = true)]
        internal static extern bool FindCloseUrlCacheEntrySource(IntPtr hEnumHandle);

        [DllImport("wininet.dll", EntryPoint = "DeleteUrlCacheEntryW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool DeleteUrlCacheEntry(string lpszUrlName);

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ExecuteUrlCacheOperationW(out uint lpcbBuffer, uint dwFlags);

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CommitUrlCacheEntryBinaryBlob(string lpszUrlName, int dwType, int dwFlags);

        [DllImport("crypt32.dll", SetLastError = true)]
        internal static extern bool CertFreeCertificateContext(IntPtr pCertContext);
    }
}
