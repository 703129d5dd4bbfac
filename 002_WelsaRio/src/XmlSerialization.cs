/*
 * Converts between typed objects and XML text using XmlSerializer. Each read builds its reader
 * through XmlTextReaderFactory, which applies the same DTD, resolver and entity settings, and
 * disposes that reader when Deserialize finishes.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Globalization;

namespace WelsaRio
{
    public static class XmlSerialization
    {
        public static T DeserializeFromXml<T>(string xml)
        {
            // A new serializer is built on every call. If the root element does not match what T
            // expects, Deserialize throws InvalidOperationException.
            XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));

            using (XmlTextReader xmlTextReader = XmlTextReaderFactory.CreateFromXml(xml))
            {
                return (T)objXmlSerializer.Deserialize(xmlTextReader);
            }
        }

        public static T DeserializeFromXml<T>(Stream xml)
        {
            XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));

            using (XmlTextReader xmlTextReader = XmlTextReaderFactory.CreateFromXml(xml))
            {
                return (T)objXmlSerializer.Deserialize(xmlTextReader);
            }
        }

        public static T DeserializeFromFile<T>(string file)
        {
            XmlSerializer objXmlSerializer = new XmlSerializer(typeof(T));

            using (XmlTextReader xmlTextReader = XmlTextReaderFactory.CreateFromFile(file))
            {
                return (T)objXmlSerializer.Deserialize(xmlTextReader);
            }
        }

        public static string SerializeToXml<T>(T value, XmlWriterSettings writerSettings, XmlSerializerNamespaces namespaces)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                // The XmlWriter is disposed before ToString so that buffered output is flushed
                // into the StringWriter; reading it earlier could return partial XML.
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, writerSettings))
                {
                    // namespaces sets the prefixes declared on the root element.
                    serializer.Serialize(xmlWriter, value, namespaces);
                }

                return stringWriter.ToString();
            }
        }
    }
}
