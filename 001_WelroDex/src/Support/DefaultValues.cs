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

        /// <summary>The User-Agent this library's requests carry.</summary>
        internal static string GetUserAgent()
        {
            return "Mozilla/5.0 (compatible; WelroDex/" + Assembly.GetExecutingAssembly().GetName().Version + ")";
        }
    }
}
