using System.Collections.Specialized;
using WelsaRio.RenraDex.Plugin;

namespace PluginOptionsModel
{
    /// <summary>A plug-in's options as names and values.</summary>
    internal class OptionsCollection : PluginOptions
    {
        private readonly NameValueCollection properties;

        internal OptionsCollection(NameValueCollection properties)
        {
            this.properties = properties;
        }

        internal NameValueCollection Properties
        {
            get { return properties; }
        }
    }
}
