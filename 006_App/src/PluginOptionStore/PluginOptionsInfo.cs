/*
 * Persists a plug-in's options as a small XML document stored under the key "Properties" through
 * the host's registry service. LoadOptions parses each child of the Properties root into a
 * name/value pair, and StoreOptions writes the pairs back as one element per key. CopyOptions
 * hands out an independent collection, so edits to the copy leave the source untouched.
 * StoreOptions and CopyOptions expect the options they receive to be an OptionsCollection.
 */
using WelsaRio.RenraDex.Plugin;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using PluginOptionsModel;

namespace PluginOptionStore {
    internal class PluginOptionsInfo : WelsaRio.RenraDex.Plugin.PluginInfo {
        internal PluginOptionsInfo(WelsaRio.Plugin.IRenraDexProviderSettings settings, PluginHost host, string path, string version) : base(host, settings.ID, path) {
        }

        /// <summary>The same plug-in file and host under the provider's own ID.</summary>
        internal PluginOptionsInfo(string id, string name, PluginOptionsInfo info) : base(info.Host, id, info.Module) {
        }

        internal override PluginOptions LoadOptions() {
            System.Collections.Specialized.NameValueCollection properties = new System.Collections.Specialized.NameValueCollection();

            try {
                // Read returns an object, and anything that is not a string becomes null here,
                // which yields an empty collection.
                string xml = base.Host.GetService<RegistryService>().Read(this, "Properties") as string;

                if (!string.IsNullOrEmpty(xml)) {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, external entities or DTDs referenced by the stored XML are
                    // not fetched while parsing.
                    doc.XmlResolver = null;

                    doc.LoadXml(xml);

                    // Element names become keys and their text becomes values; a repeated element
                    // name adds a second value under the same key.
                    foreach (XmlNode node in doc.SelectNodes("/Properties/*")) {
                        properties.Add(node.Name, node.InnerText);
                    }
                }

            } catch (System.Exception ex) {
                // If parsing fails partway, the pairs read before the error are still returned.
                base.Host.Log("Error loading Plugin settings: " + ex);
            }

            return new OptionsCollection(properties);
        }

        internal override void StoreOptions(PluginOptions options) {
            try {
                OptionsCollection po = options as OptionsCollection;

                using (System.IO.StringWriter sw = new System.IO.StringWriter()) {
                    using (XmlTextWriter w = new XmlTextWriter(sw)) {
                        w.WriteStartElement("Properties");

                        for (int i = 0; i < po.Properties.Count; ++i) {

                            string key = po.Properties.GetKey(i);

                            // Keys containing '$' are skipped, so they never reach storage and are
                            // absent after the next load.
                            if (key.IndexOf('$') != -1) {
                                base.Host.Log("Not storing internal property " + key + " = ");
                                continue;
                            }

                            w.WriteStartElement(key);
                            // NameValueCollection.Get joins several values of one key with commas,
                            // so they are stored as a single string.
                            w.WriteString(po.Properties.Get(i));
                            w.WriteEndElement();
                        }

                        w.WriteEndElement();

                        // Flushing before reading the StringWriter ensures the buffered closing
                        // tags are in the stored text.
                        w.Flush();

                        base.Host.GetService<RegistryService>().Write(this, "Properties", sw.ToString());
                    }
                }

            } catch {}
         }

        internal override PluginOptions CopyOptions(PluginOptions options) {
            OptionsCollection po = options as OptionsCollection;

            // The copy constructor copies the entries into a new collection, so later edits to
            // either side stay separate.
            return new OptionsCollection(new System.Collections.Specialized.NameValueCollection(po.Properties));
        }
    }
}
