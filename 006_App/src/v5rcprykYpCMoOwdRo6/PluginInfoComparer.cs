using System;
using System.Collections.Generic;
using iTa7rYmFkV8nZhLEPan;

namespace v5rcprykYpCMoOwdRo6
{
    /// <summary>Orders the plug-in page's rows by name.</summary>
    internal class PluginInfoComparer : IComparer<PluginInfo2>
    {
        public int Compare(PluginInfo2 x, PluginInfo2 y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
