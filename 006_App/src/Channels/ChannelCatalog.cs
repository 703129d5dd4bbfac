using System.Collections.Generic;
using Registration;

namespace Channels
{
    /// <summary>
    /// The channels built into the program, and the toolbar order the user chose (value
    /// "ToolbarOrder" of the settings key). No channel is built into the settings program.
    /// </summary>
    internal static class ChannelCatalog
    {
        internal static readonly List<ComponentDescriptor> Data = new List<ComponentDescriptor>();

        /// <summary>The names of all channels.</summary>
        internal static string[] GetChannelNames()
        {
            return Data.ConvertAll(descriptor => descriptor.Name).ToArray();
        }

        /// <summary>The saved order; all channels when none is saved.</summary>
        internal static string[] GetToolbarOrder()
        {
            return HtkJSeBvm6As3dyZ716.SettingsStore.GetValue(ResourceStrings.StringTable.Get(12332), "ToolbarOrder", GetChannelNames());
        }

        internal static void ResetToolbarOrder()
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.DeleteValue(ResourceStrings.StringTable.Get(12332), "ToolbarOrder");
        }

        internal static void SaveToolbarOrder(string[] names)
        {
            HtkJSeBvm6As3dyZ716.SettingsStore.SetValue(ResourceStrings.StringTable.Get(12332), "ToolbarOrder", names);
        }
    }
}
