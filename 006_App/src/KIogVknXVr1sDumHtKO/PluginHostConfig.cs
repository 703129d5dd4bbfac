using System;

namespace KIogVknXVr1sDumHtKO
{
    /// <summary>Which part of a plug-in file to load, and optionally the name of its type.</summary>
    [Serializable]
    internal class PluginHostConfig
    {
        internal enum PartKind
        {
            Settings,
            Provider,
            Director
        }

        /// <summary>The settings of each plug-in, found by scanning its types.</summary>
        internal static readonly PluginHostConfig J3DF008vE3 = new PluginHostConfig(null, PartKind.Settings);

        private readonly string name;

        private readonly PartKind kind;

        internal PluginHostConfig(string name, PartKind kind)
        {
            this.name = name;
            this.kind = kind;
        }

        internal string Name
        {
            get { return name; }
        }

        internal PartKind GetKind()
        {
            return kind;
        }
    }
}
