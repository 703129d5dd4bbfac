using HtkJSeBvm6As3dyZ716;
using ResourceStrings;

namespace FileWatchUi
{
    /// <summary>Whether the server also shares its default location, stored under the settings key by the entry's own name.</summary>
    internal static class PreferenceManager
    {
        internal static void SetDefaultLocationEnabled(bool enabled)
        {
            SettingsStore.SetValue(StringTable.Get(12332), StringTable.Get(264674), enabled ? 1 : 0);
        }

        internal static bool IsDefaultLocationEnabled()
        {
            return SettingsStore.GetValue(StringTable.Get(12332), StringTable.Get(264674), 0) == 1;
        }
    }
}
