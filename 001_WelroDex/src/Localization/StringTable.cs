using System.Globalization;

namespace Localization
{
    /// <summary>
    /// The obfuscator's string table. Its texts are hidden and not in the tree, so every id gives the
    /// placeholder "s" + id.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return "s" + id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
