using System.Collections.Generic;
using System.IO;
using System.Xml;
using KeyExchange;
using Options2;
using WelsaRio;
using WelsaRio.Plugin;

namespace MediaMetadataExport
{
    /// <summary>
    /// Describes a source file for the converter: its path and kind, the metadata level, the
    /// positions where other media are merged in, the item and the content key request.
    /// </summary>
    internal class MediaInfoSerializer
    {
        private readonly string path;

        private readonly SourceMediaInfoType sourceType;

        private readonly List<MergePosition> positions = new List<MergePosition>();

        private bool isExplicit;

        private MetadataContainer metadata;

        internal MediaInfoSerializer(string path, SourceMediaInfoType sourceType)
        {
            this.path = path;
            this.sourceType = sourceType;
        }

        internal void SetIsExplicit(bool value)
        {
            isExplicit = value;
        }

        internal void SetMetadata(MetadataContainer value)
        {
            metadata = value;
        }

        internal void AddPosition(MergePosition position)
        {
            positions.Add(position);
        }

        internal string SerializeToXml(VideoResource resource, ContentKeyRequest request)
        {
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("MediaInfo");
                    writer.WriteAttributeString("Path", path);
                    writer.WriteAttributeString("Type", sourceType.ToString());
                    writer.WriteAttributeString("Explicit", isExplicit.ToString());
                    writer.WriteAttributeString("Metadata", metadata.ToString());
                    writer.WriteStartElement("Resource");
                    writer.WriteAttributeString("Id", resource.Id);
                    writer.WriteAttributeString("Title", resource.Title);
                    writer.WriteAttributeString("Size", resource.Size.ToString());
                    writer.WriteEndElement();
                    writer.WriteStartElement("Key");
                    writer.WriteAttributeString("ContentId", request.GetContentId());
                    writer.WriteAttributeString("Format", request.GetFormat().ToString());
                    writer.WriteEndElement();
                    foreach (MergePosition position in positions)
                    {
                        writer.WriteStartElement("Position");
                        writer.WriteAttributeString("At", position.Position.ToString());
                        writer.WriteAttributeString("Location", position.Location);
                        writer.WriteAttributeString("Type", position.MpType.ToString());
                        writer.WriteAttributeString("Volume", position.Volume.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return text.ToString();
            }
        }
    }
}
