/*
 * Exposes a plug-in's host log, quality setting and option properties to the provider through
 * IRenraDexHost. The host and options are captured once from the PluginInfo when the adapter is
 * built.
 */
using WelsaRio.Plugin;
using System.Collections.Specialized;
using System.Web;
using System.Windows.Forms;
using PluginOptionsModel;

namespace RenraDexHostBridge
{
    internal class RenraDexHostAdapter : IRenraDexHost
    {
        WelsaRio.RenraDex.Plugin.PluginHost host;
        OptionsCollection pluginOptions;

        internal RenraDexHostAdapter(WelsaRio.RenraDex.Plugin.PluginInfo info)
        {
            host = info.Host;
            // The cast requires the options to be an OptionsCollection, and Properties later hands
            // out that object's collection rather than a copy.
            pluginOptions = (OptionsCollection)info.Options;
        }

        void IRenraDexHost.LogMessage(string s)
        {
            host.Log(s);
        }

        double IRenraDexHost.MaximumAllowedBitrate
        {
            get {
                // Each quality level maps to a fixed bitrate cap, and any unlisted quality falls
                // back to 1300, the same value as Great.
                switch (host.Quality)
                {
                    case WelsaRio.RenraDex.Plugin.Quality.Low:
                        return 500;
                        
                    case WelsaRio.RenraDex.Plugin.Quality.Good:
                        return 850;
                        
                    case WelsaRio.RenraDex.Plugin.Quality.Great:
                        return 1300;

                    case WelsaRio.RenraDex.Plugin.Quality.Best:
                        return 2300;
                }

                return 1300;
            }
        }

        System.Collections.Specialized.NameValueCollection IRenraDexHost.Properties
        {
            get
            {
                return pluginOptions.Properties;
            }
        }
    }
}
