using System.Globalization;

namespace ResourceStrings
{
    /// <summary>
    /// The obfuscator's string table, one lookup under two names. Its texts are hidden and not in
    /// the tree, so every id gives the placeholder "s" + id.
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return "s" + id.ToString(CultureInfo.InvariantCulture);
        }

        internal static string GetString(int id) { return Get(id); }
    }
}
