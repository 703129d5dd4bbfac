using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Containers;
using Localization;
using MediaFeedGenerator;
using MediaFormatTables;
using MediaFormat = WelroDex.MediaFormat;
using WelsaRio;
using Xunit;

namespace Tests.WelroDex
{
    public class MediaTablesTests
    {
        const string Flags = "DLNA.ORG_FLAGS=29700000000000000000000000000000";

        [Fact]
        public void RendersTheDidlItemOfAVideo()
        {
            string xml = FeedXmlWriter.RenderItemXml("http://127.0.0.1:8080/clip.mp4", null, 12.5, "a clip", "Clip", "http://127.0.0.1:8080/clip.jpg");
            var document = new XmlDocument();
            document.LoadXml(xml);
            XmlElement item = (XmlElement)document.DocumentElement.FirstChild;

            Assert.Equal(StringTable.Get(14276), item.Name);
            Assert.Equal("Clip", item[StringTable.Get(62612)].InnerText);
            Assert.Equal(StringTable.Get(62780), item[StringTable.Get(62952)].InnerText);
            XmlElement resource = item[StringTable.Get(62988)];
            Assert.Equal("http://127.0.0.1:8080/clip.mp4", resource.InnerText);
            // Extension names are hidden texts, so ".mp4" is an unknown format, sent transcoded.
            string separator = StringTable.Get(26896);
            Assert.Equal("DLNA.ORG_PN=" + StringTable.Get(62540) + separator + "DLNA.ORG_OP=01" + separator + "DLNA.ORG_CI=1" + separator + Flags,
                resource.GetAttribute(StringTable.Get(63240)));
        }

        [Fact]
        public void AnAliasNameMapsToItsFormatCodeAndKind()
        {
            MediaFormat video = MediaFormatRegistry.FormatFromName(StringTable.Get(59920));
            Assert.Equal(MediaFormat.Mpeg4Video, video);
            Assert.Equal(StringTable.Get(60650), MediaFormatRegistry.GetFormatCode(ref video));
            Assert.True(MediaFormatRegistry.IsVideoFormat(video));

            MediaFormat audio = MediaFormatRegistry.FormatFromName(StringTable.Get(60312));
            Assert.True(MediaFormatRegistry.IsAudioFormat(audio));
            string separator = StringTable.Get(26896);
            Assert.Equal("DLNA.ORG_PN=" + StringTable.Get(62432) + separator + "DLNA.ORG_OP=01" + separator + "DLNA.ORG_CI=0" + separator + Flags,
                MediaFormatRegistry.BuildMimeType(audio, MediaCompatibility.Direct));

            Assert.True(MediaFormatRegistry.IsImageFormat(MediaFormatRegistry.FormatFromName(StringTable.Get(60546))));
            Assert.Equal(MediaFormat.Unknown, MediaFormatRegistry.FormatFromName(null));
        }

        [Fact]
        public void ConvertsNumbersToWordsAndOrdinals()
        {
            Assert.Equal("One Thousand Two Hundred And Thirty-Four", NumberToWordsConverterEnglish.Convert(1234));
            Assert.Equal("Minus Seven", NumberToWordsConverterEnglish.Convert(-7));
            Assert.Equal("Forty-second", NumberToWordsConverterEnglish.ConvertToOrdinal(42));
            Assert.Equal("Twentieth", NumberToWordsConverterEnglish.ConvertToOrdinal(20));
            Assert.Equal("Hundredth", NumberToWordsConverterEnglish.ConvertToOrdinal(100));
            Assert.Equal("Zero", NumberToWordsConverterEnglish.Convert(0));
            Assert.Equal("Zeroth", NumberToWordsConverterEnglish.ConvertToOrdinal(0));
        }

        [Fact]
        public void TheFlowLayoutPlacesTilesInCentredRows()
        {
            var viewport = new Panel { Width = 300, Height = 100 };
            var container = new ScrollContainer();
            viewport.Controls.Add(container);
            for (int i = 0; i < 8; i++)
                container.Controls.Add(new Panel { Width = 100, Height = 50, Margin = Padding.Empty });
            container.PerformLayout();

            var tiles = container.Controls.Cast<Control>().Select(c => c.Location).ToArray();
            Assert.Equal(new[] { 0, 100, 200, 0, 100, 200, 50, 150 }, tiles.Select(p => p.X));
            Assert.Equal(new[] { 0, 0, 0, 50, 50, 50, 100, 100 }, tiles.Select(p => p.Y));
            Assert.Equal(150, container.Height);

            // Laid out before it is placed, a panel is still pinned to its viewport, not placed as a tile.
            var early = new ScrollContainer();
            early.PerformLayout();
            viewport.Controls.Add(early);
            Assert.Equal((0, 300), (early.Left, early.Width));

        }
    }
}
