/*
 * Fetches a page, parses its Location as XML, and returns the first non-empty attribute value
 * found under the matching nodes, resolved against objPart. It returns an empty string when no
 * value is found.
 */
using System.Xml;
using ResourceStrings;
using Results;
using WebRequests;
using HtmlXmlConversion;

namespace XmlValueExtraction
{
    internal static class XmlValueHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ExtractXmlValue(object objDVDTitle, object objPart)
        {
            string value = string.Empty;
            try
            {
                FetchResult fetchResult = WebRequestHelper.FetchPage(objDVDTitle);
                XmlDocument xmlDocument = HtmlXmlHelper.ParseXmlString(fetchResult.Location);
                XmlNodeList xmlNodeList = xmlDocument.SelectNodes(StringTable.GetString(59262));
                // Nodes whose text at the sub-path is empty are skipped. For the others, each
                // child node triggers a read of a trimmed attribute from the matched node, and the
                // first non-empty one is resolved and ends both loops.
                foreach (XmlNode xmlNode in xmlNodeList)
                {
                    string nodeValue = HtmlXmlHelper.GetTrimmedInnerTextByXPath(xmlNode, StringTable.GetString(59316));
                    if (string.IsNullOrEmpty(nodeValue))
                    {
                        continue;
                    }
                    XmlNodeList childNodes = xmlNode.SelectNodes(StringTable.GetString(59396));
                    foreach (object obj in childNodes)
                    {
                        XmlNode childNode = (XmlNode)obj;
                        value = HtmlXmlHelper.GetTrimmedAttributeByXPath(xmlNode, StringTable.GetString(45190), StringTable.GetString(59494));
                        if (string.IsNullOrEmpty(value))
                        {
                            continue;
                        }
                        value = HtmlXmlHelper.ResolveUrl(objPart, value);
                        break;
                    }
                    if (!string.IsNullOrEmpty(value))
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
            // Any exception is swallowed, so the caller gets value as it stood at that point.
            return value;
        }
    }
}
