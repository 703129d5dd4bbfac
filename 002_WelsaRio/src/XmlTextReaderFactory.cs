/*
 * Builds XmlTextReader instances from a string, stream, text reader or file path, each with the
 * same restrictions. DTDs are ignored, no resolver is set, only character entities are expanded,
 * insignificant whitespace is dropped and normalization is on. The caller owns each returned
 * reader and must dispose it, which XmlSerialization does with using blocks.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace WelsaRio
{
    public static class XmlTextReaderFactory
    {
        public static XmlTextReader CreateFromXml(string xml)
        {
            XmlTextReader textReader;

            // Normalization turns on attribute value normalization and rejects characters outside
            // the XML range. Significant whitespace handling drops whitespace-only text outside
            // xml:space="preserve".
            textReader = new XmlTextReader(new StringReader(xml))
            {
                // Secure Processing
                DtdProcessing = DtdProcessing.Ignore,
                Normalization = true,
                WhitespaceHandling = WhitespaceHandling.Significant,
                XmlResolver = null,
                EntityHandling = EntityHandling.ExpandCharEntities
            };
            return textReader;
        }

        public static XmlTextReader CreateFromXml(Stream xml)
        {
            XmlTextReader textReader;

            // The stream is read from its current position, and the encoding is detected from a
            // byte order mark or the XML declaration.
            textReader = new XmlTextReader(xml)
            {
                // Secure Processing
                DtdProcessing = DtdProcessing.Ignore,
                Normalization = true,
                WhitespaceHandling = WhitespaceHandling.Significant,
                XmlResolver = null,
                EntityHandling = EntityHandling.ExpandCharEntities
            };
            return textReader;
        }

        public static XmlTextReader CreateFromXml(TextReader xml)
        {
            XmlTextReader textReader;

            textReader = new XmlTextReader(xml)
            {
                // Secure Processing
                DtdProcessing = DtdProcessing.Ignore,
                Normalization = true,
                WhitespaceHandling = WhitespaceHandling.Significant,
                XmlResolver = null,
                EntityHandling = EntityHandling.ExpandCharEntities
            };
            return textReader;
        }

        public static XmlTextReader CreateFromFile(string file)
        {
            XmlTextReader textReader;

            // The argument is treated as a URL or path by the reader, and a missing file surfaces
            // as an exception from it.
            textReader = new XmlTextReader(file)
            {
                // Secure Processing
                DtdProcessing = DtdProcessing.Ignore,
                Normalization = true,
                WhitespaceHandling = WhitespaceHandling.Significant,
                XmlResolver = null,
                EntityHandling = EntityHandling.ExpandCharEntities
            };
            return textReader;
        }

    }
}
