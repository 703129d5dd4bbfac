/*
 * Holds process-wide folder paths, OS and IE version checks, browser user-agent strings and fixed
 * endpoint constants for the rest of the program. A static constructor sets the data and library
 * roots once. Every other folder property is rebuilt from those roots on each get, so reassigning
 * ApplicationDataDirectory or ApplicationLibraryDirectory moves every folder derived from them. IE
 * version data is read from the registry and cached in static fields. The IE user-agent properties
 * combine that version with the OS version, clamped to the range each string format allows, while
 * the nested Urls class holds plain string constants.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;

namespace WelsaRio
{
    internal static class GlobalCommon
    {
        #region Constants / Static Members

        internal const int CompressionThreshold = 1400;

        /// <summary>
        /// These IE thresholds are two-part, like the value IEVersion builds, so comparing against
        /// them depends only on Major and then Minor.
        /// </summary>
        internal static readonly Version IEVersion8 = new Version(8, 0);
        internal static readonly Version IEVersion9 = new Version(9, 0);
        internal static readonly Version IEVersion10 = new Version(10, 0);
        internal static readonly Version IEVersion11 = new Version(11, 0);
        /// <summary>
        /// The OS thresholds are two-part like OSVersion, so comparisons depend on Major and then
        /// Minor; for example 6.3 is greater than 6.2, and 10.0 is greater than 6.3.
        /// </summary>
        internal static readonly Version OSVersionWinXP = new Version(5, 1);
        internal static readonly Version OSVersionWin2k3 = new Version(5, 2);
        internal static readonly Version OSVersionVista = new Version(6, 0);
        internal static readonly Version OSVersionW7 = new Version(6, 1);
        internal static readonly Version OSVersionW8 = new Version(6, 2);
        internal static readonly Version OSVersionW81 = new Version(6, 3);
        internal static readonly Version OSVersionW10 = new Version(10, 0);

        /// <summary>
        /// Cache for the string captured from the WebBrowser control; IEUserAgent tests it with
        /// IsNullOrEmpty, so an empty value means nothing has been captured yet.
        /// </summary>
        static string ieUserAgent = string.Empty;
        /// <summary>
        /// Both version caches start null and are filled lazily by the IEVersionFull and IEVersion
        /// getters.
        /// </summary>
        static Version ieVersionFull;
        static Version ieVersion;

        /// <summary>
        /// The Utc kind lets a UTC DateTime minus this value give elapsed time with no local
        /// offset; for example 1970-01-01 00:01:00 UTC minus UnixEpoch is 60 seconds.
        /// </summary>
        static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly Regex reEmail = new Regex(@"^([\+\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$", RegexOptions.Compiled);
        #endregion Constants / Static Members

        #region Constructors 

        /// <summary>
        /// Runs once, before the class is first used. Each root ends with a separator; for example,
        /// if CommonApplicationData is C:\ProgramData, the data root becomes
        /// C:\ProgramData\ValnoTo\.
        /// </summary>
        static GlobalCommon()
        {
            ApplicationDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ValnoTo") + Path.DirectorySeparatorChar;
            ApplicationLibraryDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"ffdshowEx") + Path.DirectorySeparatorChar;
        }

        #endregion Constructors 

        #region Properties

        /// <summary>
        /// Recomputed on every get. If the startup folder isn't named ValnoTo, the standard
        /// Program Files install path is returned instead of the real startup folder. The result
        /// always ends with a separator.
        /// </summary>
        internal static string ApplicationDirectory
        {
            get
            {
                string appDirectory = Application.StartupPath; 

                // The match ignores case. For example, a 32-bit process on 64-bit Windows started
                // from C:\Tools gets C:\Program Files (x86)\ValnoTo\, while one started from
                // D:\ValnoTo keeps D:\ValnoTo and gains a separator below.
                if (!appDirectory.EndsWith($"{Path.DirectorySeparatorChar}ValnoTo", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a 32-bit process on a 64-bit OS asks for the x86 folder; every other
                    // combination uses ProgramFiles.
                    var programFilesPath = Environment.GetFolderPath(!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles);

                    if (string.IsNullOrEmpty(programFilesPath))
                    {
                        // An empty special-folder path falls back to the current directory, giving
                        // ".\ValnoTo\".
                        programFilesPath = ".";
                    }

                    appDirectory = $"{programFilesPath}{Path.DirectorySeparatorChar}ValnoTo{Path.DirectorySeparatorChar}";
                }

                // Only the startup-folder branch can arrive here without a trailing separator,
                // because the fallback string already ends with one.
                if (!appDirectory.EndsWith($"{Path.DirectorySeparatorChar}", StringComparison.Ordinal))
                {
                    appDirectory = $"{appDirectory}{Path.DirectorySeparatorChar}";
                }

                return appDirectory;
            }
        }

        /// <summary>
        /// Uses the same bitness rule as ApplicationDirectory: only a 32-bit process on a 64-bit OS
        /// gets the x86 common files folder.
        /// </summary>
        internal static string CommonProgramFiles
        {
            get
            {
                return Environment.GetFolderPath(!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.CommonProgramFilesX86 : Environment.SpecialFolder.CommonProgramFiles);
            }
        }

        /// <summary>
        /// The derived folder properties use Path.Combine, which inserts a separator if a newly
        /// assigned root lacks one.
        /// </summary>
        internal static string ApplicationLibraryDirectory { get; set; }

        internal static string ApplicationDataDirectory { get; set; }

        /// <summary>
        /// Each folder property from here on rebuilds its path on every get and appends a
        /// separator, so callers can append file names directly.
        /// </summary>
        internal static string CefDirectory
        {
            get
            {
                return Path.Combine(ApplicationDataDirectory, "Cef") + Path.DirectorySeparatorChar;
            }
        }

        internal static string CefUserDataDirectory
        {
            get
            {
                return Path.Combine(CefDirectory, "ud") + Path.DirectorySeparatorChar;
            }
        }

        internal static string CefCacheDirectory
        {
            get
            {
                return Path.Combine(CefUserDataDirectory, "BrowserCache") + Path.DirectorySeparatorChar;
            }
        }

        internal static string CefCacheDirectoryLegacy
        {
            get
            {
                // This folder sits directly under Cef, not under the ud user-data folder that
                // CefCacheDirectory uses.
                return Path.Combine(CefDirectory, "cache") + Path.DirectorySeparatorChar;
            }
        }

        internal static string CefWidevineDirectory
        {
            get
            {
                return Path.Combine(CefUserDataDirectory, "WidevineCdm") + Path.DirectorySeparatorChar;
            }
        }

        internal static string EdgeDirectory
        {
            get
            {
                return Path.Combine(ApplicationDataDirectory, "Edge") + Path.DirectorySeparatorChar;
            }
        }

        internal static string EdgeCacheDirectory
        {
            get
            {
                return Path.Combine(EdgeDirectory, "cache") + Path.DirectorySeparatorChar;
            }
        }

        internal static string EdgeRuntimeDirectory
        {
            get
            {
                // Unlike EdgeDirectory and EdgeCacheDirectory, this path is built from the library
                // root rather than the data root.
                return Path.Combine(ApplicationLibraryDirectory, $"EDG") + Path.DirectorySeparatorChar;
            }
        }

        internal static string TemporaryMediaFolder
        {
            get
            {
                return Path.Combine(ApplicationDataDirectory, "Media") + Path.DirectorySeparatorChar;
            }
        }

        internal static string BuildTemporaryMediaFilePath(string ip, string filename)
        {
            return $"{TemporaryMediaFolder}{EscapeIP(ip)}{Path.DirectorySeparatorChar}{filename}";
        }
        /// <summary>
        /// Adds a guid folder between the address folder and the file, giving
        /// &lt;Media&gt;\&lt;escaped ip&gt;\&lt;guid&gt;\&lt;filename&gt;.
        /// </summary>
        internal static string BuildTemporaryMediaFilePath(string ip, string guid, string filename)
        {
            return BuildTemporaryMediaFilePath(ip, $"{guid}{Path.DirectorySeparatorChar}{filename}");
        }

        internal static string EscapeIP(string ip)
        {
            // Colons are not allowed in Windows path segments, so each one becomes an underscore;
            // for example fe80::1 becomes fe80__1. A null ip throws.
            return ip.Replace(':', '_');
        }

        internal static string FlashInstallationDirectory
        {
            get
            {
                // For example, a system directory of C:\Windows\system32 gives
                // C:\Windows\system32\Macromed\Flash\.
                return Path.Combine(
                    Environment.SystemDirectory, $"Macromed{Path.DirectorySeparatorChar}Flash")
                    + Path.DirectorySeparatorChar;
            }
        }

        #endregion Properties

        #region Methods

        internal static bool IsValidEmail(string email)
        {
            // A null email makes Regex.IsMatch throw ArgumentNullException, and an empty string
            // returns false.
            return reEmail.IsMatch(email);
        }

        internal static Version IEVersion
        {
            get
            {
                // The result is cached after the first computation. A null full version, as
                // happens when the registry key is absent, becomes 0.0; 11.0.9600.19180 becomes
                // 11.0.
                if (ieVersion == null)
                {
                    var v = IEVersionFull;
                    ieVersion = v == null ? new Version() : new Version(v.Major, v.Minor);
                }

                return ieVersion;
            }
        }

        internal static Version IEVersionFull
        {
            get
            {
                // The only path that leaves the field null is an absent registry key, in which
                // case every read retries.
                if (ieVersionFull == null)
                {
                    try
                    {
                        if (!IsWindows)
                        {
                            throw new NotSupportedException();
                        }

                        using (var regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer", false))
                        {
                            if (regKey != null)
                            {
                                // The key is opened read-only. svcVersion is preferred, and
                                // Version is used when svcVersion is missing or empty.
                                string ieVersionStr =
                                   regKey.GetValue("svcVersion", null) as string;
                                if (string.IsNullOrEmpty(ieVersionStr))
                                {
                                    ieVersionStr = regKey.GetValue("Version", null) as string;
                                }

                                // If both values are missing, new Version(null) throws and the
                                // catch stores 0.0; a malformed string is handled the same way.
                                ieVersionFull = new Version(ieVersionStr);
                            }
                        }
                    }
                    catch
                    {
                        // Non-Windows (the NotSupportedException above), registry errors and parse
                        // errors all cache 0.0, so later reads do not retry.
                        ieVersionFull = new Version();
                    }
                }

                return ieVersionFull;
            }
        }

        internal static bool IsWindows
        {
            get
            {
                // Every NT-based Windows reports Win32NT; any other platform value gives false.
                return Environment.OSVersion.Platform == PlatformID.Win32NT;
            }
        }

        internal static Version OSVersion
        {
            get
            {
                if (!IsWindows)
                {
                    // Non-Windows reports 10.0, so the user-agent strings still get a Windows NT
                    // version.
                    return OSVersionW10;
                }

                // Build and Revision are dropped so that comparisons with the two-part constants
                // use Major and Minor only.
                return new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
            }
        }

        internal static DateTime UnixEpoch
        {
            get { return unixEpoch; }
        }

        #region UserAgentStrings

        private static string IEUserAgentStringComponentWow64
        {
            get
            {
                // The token keeps its trailing "; " so the format strings can place {2} directly
                // before Trident. It is empty unless a 32-bit process runs on a 64-bit OS.
                if (!Environment.Is64BitOperatingSystem || Environment.Is64BitProcess)
                {
                    return string.Empty;
                }
                else
                {
                    return "WOW64; ";
                }
            }
        }

        internal static string IE11UserAgent
        {
            get
            {
                var version = OSVersion;

                // Versions older than 6.1 are raised to 6.1 and newer ones are kept; for example a
                // 32-bit process on 64-bit 10.0 gives "Mozilla/5.0 (Windows NT 10.0; WOW64;
                // Trident/7.0; rv:11.0) like Gecko".
                if (version < OSVersionW7)
                {
                    version = OSVersionW7;
                }
                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (Windows NT {0}.{1}; {2}Trident/7.0; rv:11.0) like Gecko",
                    version.Major, version.Minor, IEUserAgentStringComponentWow64);
            }
        }

        internal static string IE11UserAgentWin81
        {
            get
            {
                // The version is fixed at 6.3 whatever the running OS; only the WOW64 token
                // varies.
                var version = OSVersionW81;

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (Windows NT {0}.{1}; {2}Trident/7.0; rv:11.0) like Gecko",
                    version.Major, version.Minor, IEUserAgentStringComponentWow64);
            }
        }

        internal static string IE10UserAgent
        {
            get
            {
                var version = OSVersion;

                // Clamps the version into 6.1 to 6.2; for example 10.0 becomes 6.2 and 6.0 becomes
                // 6.1.
                if (version > OSVersionW8)
                {
                    version = OSVersionW8;
                }
                else if (version < OSVersionW7)
                {
                    version = OSVersionW7;
                }

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (compatible; MSIE 10.0; Windows NT {0}.{1}; {2}Trident/6.0)",
                    version.Major, version.Minor, IEUserAgentStringComponentWow64);
            }
        }

        internal static string IE9UserAgent
        {
            get
            {
                var version = OSVersion;

                // Clamps the version into 6.0 to 6.1; for example 6.3 becomes 6.1 and 5.1 becomes
                // 6.0.
                if (version > OSVersionW7)
                {
                    version = OSVersionW7;
                }
                else if (version < OSVersionVista)
                {
                    version = OSVersionVista;
                }

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (compatible; MSIE 9.0; Windows NT {0}.{1}; {2}Trident/5.0)",
                    version.Major, version.Minor, IEUserAgentStringComponentWow64);
            }
        }

        internal static string IE8UserAgent
        {
            get
            {
                var version = OSVersion;

                // There is only an upper clamp at 6.1, so older versions such as 5.1 pass through
                // unchanged.
                if (version > OSVersionW7)
                {
                    version = OSVersionW7;
                }

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (compatible; MSIE 8.0; Windows NT {0}.{1}; {2}Trident/4.0)",
                    version.Major, version.Minor, IEUserAgentStringComponentWow64);
            }
        }

        internal static string IEUserAgentByVersion
        {
            get
            {
                // Major 0, the value cached when the registry read fails, and any other unlisted
                // major fall to default and get the IE10 string.
                switch (IEVersion.Major)
                {
                    case 8:
                        return IE9UserAgent;

                    case 9:
                        return IE9UserAgent;

                    case 10:
                    default:
                        return IE10UserAgent;

                    case 11:
                        return IE11UserAgent;
                }
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "We are overriding the UserAgent to something that is known.")]
        internal static string IEUserAgent
        {
            get
            {
                // Once the script-captured string is cached, later calls return it directly.
                if (!string.IsNullOrEmpty(ieUserAgent))
                {
                    return ieUserAgent;
                }

                // Computed before the try so it is available on every exit path, including the
                // non-STA return and the swallowed exception.
                var backupUserAgent = GlobalCommon.IEUserAgentByVersion;

                try
                {
                    // The WebBrowser control is an ActiveX control and needs a single-threaded
                    // apartment, so other threads skip the capture.
                    if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                    {
                        return backupUserAgent;
                    }

                    var script = @"<script type='text/javascript'>function getUserAgent() { return navigator.userAgent; }</script>";

                    // Loads a blank page, writes a script that returns navigator.userAgent,
                    // invokes it and caches the string; the using block disposes the control.
                    using (var browser = new WebBrowser())
                    {
                        browser.Url = new Uri("about:blank");
                        browser.Document.Write(script);
                        ieUserAgent = (string)browser.Document.InvokeScript("getUserAgent");
                    }
                }
                catch
                {
                }

                return backupUserAgent;
            }
        }

        private static string PlatformUserAgentString
        {
            get
            {
                // The 64-bit process check comes first, so WOW64 is chosen only for a 32-bit
                // process on a 64-bit OS, and a 32-bit OS gets the x86 token.
                if (Environment.Is64BitProcess)
                {
                    return @"Win64; x64";
                }
                else if (Environment.Is64BitOperatingSystem)
                {
                    return @"WOW64";
                }
                else
                {
                    return @"Win32; x86";
                }
            }
        }

        internal static string ChromeUserAgent
        {
            get
            {
                // Only the OS version and the platform token vary, and the browser version is
                // fixed; for example a 64-bit process on 10.0 gives "Windows NT 10.0; Win64; x64".
                var version = OSVersion;

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (Windows NT {0}.{1}; {2}) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/145.0.0.0 Safari/537.36",
                    version.Major, version.Minor, PlatformUserAgentString);
            }
        }

        internal static string EdgeUserAgent
        {
            get
            {
                var version = OSVersion;

                return string.Format(CultureInfo.InvariantCulture, @"Mozilla/5.0 (Windows NT {0}.{1}; {2}; x86) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/145.0.0.0 Safari/537.36 Edg/145.0.0.0",
                    version.Major, version.Minor, PlatformUserAgentString);
            }
        }

        /// <summary>
        /// The two mobile strings are constants that do not depend on the running system.
        /// </summary>
        internal static string ChromeIOSSampleUserAgent
        {
            get
            {
                return @"Mozilla/5.0 (iPhone; CPU iPhone OS 18_7 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) CriOS/143.0.0.0 Mobile/15E148 Safari/604.1";
            }
        }

        internal static string ChromeAndroidSampleUserAgent
        {
            get
            {
                return @"Mozilla/5.0 (Linux; Android 16) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/143.0.0.0 Safari/537.36";
            }
        }

        #endregion UserAgentStrings

        #endregion Methods

        internal static class Urls
        {
            internal static readonly string DesktopLogin = @"https://www.mediahub.example/app/desktop/account/";
            internal static readonly string DesktopFeatures = @"https://www.mediahub.example/app/desktop/features/";
            internal static readonly string DesktopUpgrade = @"https://www.mediahub.example/app/desktop/account/upgrade/";

            /// <summary>
            /// Holds two endpoints in one string, separated by '|'; the trailing empty literal adds
            /// nothing.
            /// </summary>
            internal static readonly string Auth = @"https://data.mediahub.example/4/a/"
                + @"|https://data2.mediahub.example/4/a/"
                + @"";
            internal static readonly string Info = @"http://data.mediahub.example/4/n/";
            internal static readonly string SupportRequest = @"http://data.mediahub.example/4/u/";
            internal static readonly string Install = @"http://data.mediahub.example/4/i/";
            internal static readonly string Registration = @"http://data.mediahub.example/4/r/";
            internal static readonly string Stats = @"http://data.mediahub.example/4/s/";

            internal static readonly string CheckConnection = @"http://www.google.com";
            internal static readonly string RokuRenraDexApp = @"http://www.mediahub.example/downloads/roku/App.zip";
            internal static readonly string RokuPrivateRenraDexChannelUrl = @"https://my.roku.com/account/add?channel=RENRADEX";
            /// <summary>
            /// This entry, BuyShort, WebsiteShort and WebsiteHostName carry no scheme, unlike most
            /// entries here.
            /// </summary>
            internal static readonly string RokuInstall = @"www.mediahub.example/roku";
            internal static readonly string RokuInformation = @"http://www.mediahub.example/notifications/roku-channel";

            internal static readonly string Privacy = @"http://www.mediahub.example/privacy";

            internal static readonly string Mobile = @"http://m.mediahub.example";
            /// <summary>
            /// The {0} placeholder takes a port through string.Format; for example port 8080 gives
            /// ...pft.php?port=8080.
            /// </summary>
            internal static readonly string PortForwardTest = @"http://m.mediahub.example/pft.php?port={0}";
            internal static readonly string InProductMessaging = @"http://www.mediahub.example/ipm.xml";
            /// <summary>
            /// Ends with an empty mid= query value, so an id must be appended to this string before
            /// use.
            /// </summary>
            internal static readonly string NetflixAffiliateBase = @"http://www.mediahub.example/store/offers/netflix/affil.php?mid=";
            internal static readonly string Buy = @"http://www.mediahub.example/store/buy/";
            internal static readonly string BuyShort = @"www.mediahub.example/buy";
            internal static readonly string Account = @"https://www.mediahub.example/store/account/";
            internal static readonly string Website = @"http://www.mediahub.example";
            internal static readonly string WebsiteShort = @"www.mediahub.example";
            internal static readonly string WebsiteHostName = @"www.mediahub.example";
            internal static readonly string WebsiteHostNameRoot = @"mediahub.example";
            internal static readonly string Marketing = @"http://www.mediahub.example";
            internal static readonly string ReleaseNotes = @"http://www.mediahub.example/releasenotes";
            internal static readonly string ChannelStore = @"http://www.mediahub.example/channel-store";
            internal static readonly string DeviceGuide = @"https://www.mediahub.example/app/desktop/quick-start-guide/device-guide";
            internal static readonly string Support = @"http://www.mediahub.example/support";
            internal static readonly string SupportEmail = @"support@mediahub.example";
            internal static readonly string SupportUpdate = @"http://www.mediahub.example/support/update/";
            internal static readonly string UpdateBase = @"http://downloads.mediahub.example:8080/updates/";
            internal static readonly string BrowserExtension = @"http://www.mediahub.example/app/desktop/user-guide/browser-extension";
            internal static readonly string MobileDevices = @"http://www.mediahub.example/app/desktop/user-guide/device-guides";
            internal static readonly string UserGuide = @"https://www.mediahub.example/user-guide/device-guides";
            internal static readonly string RenraDexQuickStartGuide = @"http://www.mediahub.example/app/desktop/quick-start-guide/";
            internal static readonly string DesktopTourVideo = @"http://www.mediahub.example/app/desktop/tour-video/";
            internal static readonly string Download = @"http://www.mediahub.example/product/download";
            internal static readonly string SupportedDevices = @"http://www.mediahub.example/supported-devices";

            internal static class AppInternal
            {
                internal static readonly string QuickStartGuide = @"app://quick-start-guide/";
                internal static readonly string Featured = @"app://featured/";
                internal static readonly string Channels = @"app://channels/";
            }
        }
    }
}
