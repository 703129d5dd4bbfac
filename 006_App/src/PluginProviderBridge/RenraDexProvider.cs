/*
 * Adapts an IRenraDexProvider to the host's PluginProvider base. Initialization re-registers the
 * plug-in under the provider's own ID and gives the provider a host adapter. Searches pass
 * straight through to the provider. For playback, the provider resolves a media item into an XML
 * document, which is then turned into a PlaybackDescriptor.
 */
using WelsaRio.Plugin;
using WelsaRio.RenraDex.Plugin;
using WelsaRio.Util;
using System.Xml.Serialization;
using System;
using RenraDexHostBridge;
using PluginOptionStore;

namespace PluginProviderBridge {
    internal class RenraDexProvider : PluginProvider
    {
        private IRenraDexProvider realProvider;

        internal RenraDexProvider(IRenraDexProvider realProvider)
        {
            this.realProvider = realProvider;
        }

        internal override void Initialize(WelsaRio.RenraDex.Plugin.PluginSettings settings)
        {
            base.Initialize(settings);

            // This second call replaces Info with one carrying the provider's ID, built from the
            // host settings' Info as a PluginOptionsInfo; the adapter created next reads its host
            // and options from this Info.
            base.Initialize(new PluginOptionsInfo(realProvider.ID, realProvider.Name, settings.Info as PluginOptionsInfo));

            realProvider.SetRenraDexHost(new RenraDexHostAdapter(this.Info));
        }

        internal override PlaybackDescriptor CreatePlaybackDescriptor(WelsaRio.Plugin.SharedMediaFileInfo info)
        {
            // The string returned by Resolve is the XML document parsed below, not an XPath
            // expression.
            string xpath = this.realProvider.Resolve(info);

            return BuildPlaybackDescriptor(info, xpath);
        }

        internal override Payload GetSharedMedia(string searchText, bool reversed, int start, int end)
        {
            return this.realProvider.GetSharedMedia(searchText, reversed, start, end);
        }

        /// <summary>
        /// The XML is read in two passes, and the main item is created only after the first pass
        /// has settled its URI and format.
        /// </summary>
        protected PlaybackDescriptor BuildPlaybackDescriptor(SharedMediaFileInfo info, string xmlDocument)
        {
            PlaybackDescriptor descriptor = new PlaybackDescriptor();
            // Media format stays HLS unless a Type element carries mediaFormat="ISM", and the
            // chosen format applies to the main item and every ad.
            WelsaRio.RenraDex.Plugin.MediaFormat mediaFormat = WelsaRio.RenraDex.Plugin.MediaFormat.HLS;
            string videoUri = string.Empty;
            // Only children of the first playbackOptions element are read.
            SimpleElements elements = WelsaRio.Util.XmlUtils.FindFirstElement(xmlDocument, "playbackOptions").ChildElements;

            // First pass: a Type element supplies the main URI, with the last one winning if
            // repeated, and each child of Properties becomes a descriptor option keyed by tag
            // name.
            foreach (SimpleElement current in elements)
            {
                if (current.TagName == "Type")
                {
                    videoUri = current.Text;

                    base.Log("Found the resolved video URI: " + info.Id + " ==> " + videoUri);

                    if (current.Attribute("mediaFormat") == "ISM")
                    {
                        mediaFormat = WelsaRio.RenraDex.Plugin.MediaFormat.ISM;

                        if (!string.IsNullOrEmpty(current.Attribute("pingInterval")))
                        {
                            long pingInterval = long.Parse(current.Attribute("pingInterval"));
                        }
                    }
                }
                else if (current.TagName == "Properties")
                {
                    foreach (SimpleElement optionElement in current.ChildElements)
                    {
                        descriptor.Options[optionElement.TagName] = optionElement.Text;
                    }
                }
            }

            PlaybackItem item = new PlaybackItem(videoUri, mediaFormat);

            foreach (SimpleElement current in elements)
            {
                if (current.TagName == "Ad")
                {
                    // Position is required: a missing or non-numeric value makes long.Parse throw
                    // out of this method, while a bad duration just keeps the default of 125.
                    long position = long.Parse(current.Attribute("position"));
                    int duration = 125;

                    try
                    {
                        duration = int.Parse(current.Attribute("duration"));
                    }
                    catch { }

                    string adUri = current.Text;

                    base.Log("Found ad item at " + position + " ==> " + adUri);

                    // For example, ads at positions 0 and 300 give Items = [ad at 0, main item],
                    // with the ad at 300 attached to the main item's Ads.
                    if (position == 0)
                    {
                        descriptor.Items.Add(new PlaybackItem(adUri, mediaFormat));
                    }
                    else
                    {
                        item.Ads.Add(new AdItem(adUri, mediaFormat, position, duration));
                    }
                }
            }

            // The main item is added last, after any position-0 ads.
            descriptor.Items.Add(item);

            return descriptor;
        }
    }
}
