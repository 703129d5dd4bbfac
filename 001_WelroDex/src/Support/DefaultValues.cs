using System;
using System.Reflection;

namespace Support
{
    internal static class DefaultValues
    {
        internal static class SpecialUris
        {
            internal const string Blank = "about:blank";
        }

        /// <summary>Web pages the windows link to; settings.ini's [LINKS] may name others.</summary>
        internal static class Links
        {
            internal static readonly string UpgradePage = AppConfig.Settings.StringItem("LINKS", "UpgradePage") ?? "http://www.draledor.com";
            internal static readonly string CastHelpUrl = AppConfig.Settings.StringItem("LINKS", "CastHelpUrl") ?? UpgradePage;
            internal static readonly string WhyUrl = AppConfig.Settings.StringItem("LINKS", "WhyUrl") ?? UpgradePage;
        }

        /// <summary>The folder the product is installed in (this library's folder).</summary>
        internal static string GetInstallDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>The User-Agent this library's requests carry.</summary>
        internal static string GetUserAgent()
        {
            return "Mozilla/5.0 (compatible; WelroDex/" + Assembly.GetExecutingAssembly().GetName().Version + ")";
        }
    }
}
