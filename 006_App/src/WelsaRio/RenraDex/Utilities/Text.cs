using System.IO;
using System.Xml;
using HtmlAgilityPack;

namespace WelsaRio.RenraDex.Utilities
{
    internal static class Text
    {
        /// <summary>HTML as an XmlDocument: HtmlAgilityPack repairs the markup and writes it out as XML.</summary>
        internal static XmlDocument CreateXmlDocumentFromHtml(string html)
        {
            var htmlDocument = new HtmlDocument { OptionOutputAsXml = true };
            htmlDocument.LoadHtml(html);
            var writer = new StringWriter();
            htmlDocument.Save(writer);
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(writer.ToString());
            return document;
        }
    }
}
