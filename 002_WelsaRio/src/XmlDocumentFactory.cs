/*
 * Loads XML into an XmlDocument through an XmlTextReader set to ignore DTDs, resolve nothing
 * external and expand only character entities. The factory methods create a document with no
 * resolver of its own and then call the matching extension method, so the file and string paths
 * share the same reader settings.
 */
using System.IO;
using System.Xml;

namespace WelsaRio
{
    public static class XmlDocumentExtensions
    {
        public static void LoadSafe(this XmlDocument xd, string filename)
        {
            // The reader shares the document's NameTable, so names are stored in the table the
            // document already uses. The using block closes the file whether Load returns or
            // throws.
            using (XmlTextReader textReader = new XmlTextReader(filename, xd.NameTable))
            {
                textReader.WhitespaceHandling = WhitespaceHandling.Significant;
                // DTDs are skipped, and with no resolver nothing outside the input is fetched.
                textReader.DtdProcessing = DtdProcessing.Ignore;
                textReader.Normalization = true;
                textReader.XmlResolver = null;
                // Only character references such as &#65; are expanded.
                textReader.EntityHandling = EntityHandling.ExpandCharEntities;

                xd.Load(textReader);
            }
        }

        public static void LoadXmlSafe(this XmlDocument xd, string xml)
        {
            using (StringReader reader = new StringReader(xml))
            using (XmlTextReader textReader = new XmlTextReader(reader, xd.NameTable))
            {
                textReader.WhitespaceHandling = WhitespaceHandling.Significant;
                textReader.DtdProcessing = DtdProcessing.Ignore;
                textReader.Normalization = true;
                textReader.XmlResolver = null;
                textReader.EntityHandling = EntityHandling.ExpandCharEntities;

                xd.Load(textReader);
            }
        }
    }

    public static class XmlDocumentFactory
    {
        public static XmlDocument CreateFromFile(string filename)
        {
            XmlDocument document;

            document = new XmlDocument()
            {
                // Secure Processing
                XmlResolver = null
            };

            // A missing file or malformed XML surfaces as an exception from Load, and no document
            // is returned.
            document.LoadSafe(filename);

            return document;
        }

        public static XmlDocument CreateFromXml(string xml)
        {
            XmlDocument document;

            document = new XmlDocument()
            {
                // Secure Processing
                XmlResolver = null
            };

            document.LoadXmlSafe(xml);

            return document;
        }
    }
}
