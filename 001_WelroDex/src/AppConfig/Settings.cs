using System;
using System.IO;

namespace AppConfig
{
    /// <summary>
    /// Settings from the INI-style file "settings.ini" beside the program ("[SECTION]" lines, then
    /// "KEY=value" lines); a missing file or key gives the default.
    /// </summary>
    internal static class Settings
    {
        private static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.ini");

        /// <summary>The value of key in section, or in any section when section is null.</summary>
        internal static string StringItem(string section, string key)
        {
            if (!File.Exists(file))
                return null;
            string current = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2);
                else if ((section == null || string.Equals(current, section, StringComparison.OrdinalIgnoreCase)) && line.IndexOf('=') > 0
                         && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return null;
        }

        /// <summary>A key of any section read as true or false.</summary>
        internal static bool BooleanItem(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(StringItem(null, key), out value) ? value : defaultValue;
        }
    }
}
